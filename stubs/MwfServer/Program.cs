// Starts the stand-in for the company's workflow service, e.g.
//   dotnet run --project stubs/MwfServer -- --urls http://127.0.0.1:5080
MwfServer.ServiceApp.Create(args).Run();
