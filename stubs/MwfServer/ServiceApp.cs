// A stand-in for the company's workflow service: a small working replacement, written from the
// business library's calls, that serves its JSON-over-HTTP API on the address given by --urls.
// Users and pending invoice workflows come from data.json (next to the program), are loaded afresh
// by every Create and kept in memory; every answer is computed from that data and the request.
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MwfServer
{
    public class User { public string UserName { get; set; } public string Password { get; set; } public string DisplayName { get; set; } public decimal Limit { get; set; } }
    public class Doc { public string Name { get; set; } public string Extension { get; set; } }
    public class Comment { public string Creator { get; set; } public DateTime Created { get; set; } public string Text { get; set; } }
    public class Form { public string Name { get; set; } public Dictionary<string, string> Fields { get; set; } = new(); }

    public class Workflow
    {
        public string DocumentId { get; set; }
        public string Vendor { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime Date { get; set; }
        public decimal PurchaseAmount { get; set; }
        public string CostCenter { get; set; }
        public string RecStamp { get; set; }
        /// <summary>User name whose queue holds the workflow; empty once it is finished.</summary>
        public string AssignedTo { get; set; }
        public List<Doc> Documents { get; set; } = new();
        public List<Comment> Comments { get; set; } = new();
        public List<Form> Forms { get; set; } = new();
    }

    public class Data
    {
        public string ApLogic { get; set; }
        public List<User> Users { get; set; } = new();
        public List<Workflow> Workflows { get; set; } = new();
    }

    public static class ServiceApp
    {
        const string NoSession = "Session does not exist";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Builds the service (not started) with fresh data from data.json.</summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var sessions = new Dictionary<string, User>();   // BellatrixToken -> user

            app.MapPost("/api/Login", async (HttpContext c) =>
            {
                string body = await new StreamReader(c.Request.Body).ReadToEndAsync();
                lock (data)
                {
                    var user = data.Users.FirstOrDefault(u => u.UserName.Equals(Field(body, "UserName") ?? "", StringComparison.OrdinalIgnoreCase)
                                                           && u.Password == Field(body, "Password"));
                    if (user == null) return Fail("Invalid user name or password");
                    string token = Guid.NewGuid().ToString("N");
                    sessions[token] = user;
                    return Ok(("BellatrixToken", token));
                }
            });

            // Every other call: the session header must name a live session.
            void Map(string verb, string path, Func<User, Call, IResult> handler, bool document = false) =>
                app.MapMethods("/api/" + path, new[] { verb }, async (HttpContext c) =>
                {
                    string body = await new StreamReader(c.Request.Body).ReadToEndAsync();
                    lock (data)
                    {
                        string token = c.Request.Headers["BellatrixToken"].ToString();
                        if (!sessions.TryGetValue(token, out var user))
                            return document ? Results.Text(NoSession, statusCode: 401) : Fail(NoSession);
                        return handler(user, new Call(c.Request.Query, body, token));
                    }
                });

            Workflow Find(string id) => data.Workflows.FirstOrDefault(w => w.DocumentId == id);

            // Runs an action on a workflow in the caller's queue whose record stamp is current.
            // The action returns an error text, or null after it has changed the workflow.
            IResult Act(User u, Call c, Func<Workflow, string> action)
            {
                var w = Find(c["documentId"]);
                if (w == null || w.AssignedTo != u.UserName) return Fail($"Workflow {c["documentId"]} is not in your queue", ("IsProcessed", false));
                if (c["in_RecStamp"] != w.RecStamp) return Fail("The workflow was changed since it was loaded; reload it and try again", ("IsProcessed", false));
                string error = action(w);
                if (error != null) return Fail(error, ("IsProcessed", false));
                w.RecStamp = Guid.NewGuid().ToString("N").Substring(0, 8);
                return Ok(("IsProcessed", true));
            }

            void Note(Workflow w, User u, string text) => w.Comments.Add(new Comment { Creator = u.DisplayName, Created = DateTime.Now, Text = text });

            Map("GET", "Logout", (u, c) => { sessions.Remove(c.Token); return Ok(("IsLogout", true)); });

            Map("GET", "SearchWorkflows", (u, c) =>
            {
                int limit = int.TryParse(c["documentLimit"], out var n) && n > 0 ? n : int.MaxValue;
                var found = data.Workflows
                    .Where(w => w.AssignedTo == u.UserName && Has(w.Vendor, c["vendorName"]) && Has(w.InvoiceNumber, c["invoiceNumber"]))
                    .OrderBy(w => w.Date).Take(limit)
                    .Select(w => new { w.DocumentId, CustomerName = w.Vendor, OrderNumber = w.InvoiceNumber, w.Date, StringDate = Day(w.Date) })
                    .ToList();
                return found.Count == 0 ? Fail("No records found") : Ok(("WorkFlows", found));
            });

            Map("GET", "GetWorkflowDetails", (u, c) =>
            {
                var w = Find(c["documentId"]);
                if (w == null) return Fail($"Workflow {c["documentId"]} not found");
                return Ok(("WorkFlowDetails", new
                {
                    w.DocumentId, Invoice = w.InvoiceNumber, w.Vendor, StringDate = Day(w.Date), w.PurchaseAmount, w.CostCenter,
                    In_RecStamp = w.RecStamp,
                    Documents = w.Documents.Select(d => new { d.Name, d.Extension }),
                    TextAnnotations = w.Comments.Select((m, i) => new { Id = i + 1, m.Created, m.Creator, m.Text }),
                    FormNameList = new { FormNamesField = w.Forms.Select(f => f.Name) },
                    Approvers = data.Users.Where(a => a.Limit > u.Limit).OrderBy(a => a.Limit)
                        .Select(a => new { a.DisplayName, Limit = a.Limit.ToString(Inv), a.UserName })
                }));
            });

            Map("GET", "GetWorkflowActionNames", (u, c) =>
                Ok(("ActionNames", new[] { "Approve", "Approve above limit", "Wrong user", "Reject" }), ("ApLogic", data.ApLogic)));

            // Amounts are taken from the stored workflow, not from the query's purchaseAmt.
            Map("GET", "ApproveAllowed", (u, c) =>
            {
                var w = Find(c["documentId"]);
                return w == null ? Fail($"Workflow {c["documentId"]} not found", ("IsAllowed", false)) : Ok(("IsAllowed", w.PurchaseAmount <= u.Limit));
            });

            Map("GET", "Approve", (u, c) => Act(u, c, w =>
            {
                if (w.PurchaseAmount > u.Limit) return $"The amount {Money(w.PurchaseAmount)} is above your approval limit of {Money(u.Limit)}";
                Note(w, u, "Approved");
                w.AssignedTo = "";
                return null;
            }));

            Map("GET", "ApproveAboveLimit", (u, c) => Act(u, c, w =>
            {
                string name = c["nextApprover"];
                var next = name == ""
                    ? data.Users.Where(a => a != u && a.Limit >= w.PurchaseAmount).OrderBy(a => a.Limit).FirstOrDefault()
                    : data.Users.FirstOrDefault(a => a.DisplayName == name && a.Limit > u.Limit);
                if (next == null) return name == "" ? "No approver has a limit that covers this amount" : $"{name} is not an approver above your limit";
                Note(w, u, "Approved above limit, passed to " + next.DisplayName);
                w.AssignedTo = next.UserName;
                return null;
            }));

            Map("POST", "WrongCostCentre", (u, c) => Act(u, c, w =>
            {
                string reason = Field(c.Body, "Reason");
                Note(w, u, string.IsNullOrWhiteSpace(reason) ? "Wrong user" : reason);
                w.AssignedTo = "";
                return null;
            }));

            Map("POST", "DocumentReject", (u, c) => Act(u, c, w =>
            {
                string reason = Field(c.Body, "Reason");
                if (string.IsNullOrWhiteSpace(reason)) return "A reason is required to reject";
                Note(w, u, "Rejected: " + reason);
                w.AssignedTo = "";
                return null;
            }));

            Map("POST", "PostFeedback", (u, c) =>
            {
                var w = Find(c["documentId"]);
                string text = Field(c.Body, "Feedback");
                if (w == null) return Fail($"Workflow {c["documentId"]} not found", ("IsSubmitted", false));
                // A refusal the comment page shows as is: answered, not submitted, with the reason.
                if (string.IsNullOrWhiteSpace(text)) return Ok(("IsSubmitted", false), ("ErrorMessage", "The comment text is empty"));
                Note(w, u, text);
                return Ok(("IsSubmitted", true));
            });

            Map("GET", "GetDocumentStream", (u, c) =>
            {
                var w = Find(c["documentId"]);
                if (w == null) return Results.Text($"Document {c["documentId"]} not found", statusCode: 404);
                var docs = w.Documents.Where(d => d.Extension.Equals(c["extension"], StringComparison.OrdinalIgnoreCase)).ToList();
                if (docs.Count == 0) return Results.Text($"Document {w.DocumentId} has no {c["extension"]} file", statusCode: 404);
                var lines = new List<string>
                {
                    "Invoice " + w.InvoiceNumber, "Document id: " + w.DocumentId, "Vendor: " + w.Vendor, "Date: " + Day(w.Date),
                    "Purchase amount: " + Money(w.PurchaseAmount), "Cost centre: " + w.CostCenter,
                    "Files: " + string.Join(", ", docs.Select(d => d.Name + "." + d.Extension))
                };
                return Results.File(Pdf(lines), "application/pdf");
            }, document: true);

            Map("GET", "GetFormDataStream", (u, c) =>
            {
                var w = Find(c["documentId"]);
                if (w == null) return Results.Text($"Document {c["documentId"]} not found", statusCode: 404);
                var names = c["FormNames"].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (names.Length == 0) return Results.Text("No form names given", statusCode: 400);
                var lines = new List<string> { $"Form data of document {w.DocumentId} ({w.InvoiceNumber})" };
                foreach (string name in names)
                {
                    var form = w.Forms.FirstOrDefault(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                    if (form == null) return Results.Text($"Form {name} not found for document {w.DocumentId}", statusCode: 404);
                    lines.Add("");
                    lines.Add("Form: " + form.Name);
                    lines.AddRange(form.Fields.Select(f => $"  {f.Key}: {f.Value}"));
                }
                return Results.File(Pdf(lines), "application/pdf");
            }, document: true);

            return app;
        }

        public record Call(IQueryCollection Query, string Body, string Token)
        {
            public string this[string key] => Query[key].ToString();
        }

        static IResult Ok(params (string Key, object Value)[] fields) => Reply(1, "", fields);
        static IResult Fail(string message, params (string Key, object Value)[] fields) => Reply(0, message, fields);
        static IResult Reply(int status, string message, (string Key, object Value)[] fields)
        {
            var body = new Dictionary<string, object> { ["ResponseStatus"] = status, ["ErrorMessage"] = message };
            foreach (var (key, value) in fields) body[key] = value;
            return Results.Json(body);
        }

        /// <summary>A string property of a JSON object body, or null.</summary>
        static string Field(string body, string name)
        {
            try
            {
                using var doc = JsonDocument.Parse(body);
                return doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty(name, out var v)
                    && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
            }
            catch (JsonException) { return null; }
        }

        static bool Has(string value, string part) => string.IsNullOrEmpty(part) || value.Contains(part, StringComparison.OrdinalIgnoreCase);
        static string Day(DateTime d) => d.ToString("yyyy-MM-dd", Inv);
        static string Money(decimal m) => m.ToString("0.00", Inv);

        /// <summary>A one-page PDF showing the lines as plain text (Helvetica, Latin-1).</summary>
        static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 11 Tf 50 800 Td 15 TL\n");
            foreach (string line in lines)
                text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
            text.Append("ET");
            var content = Encoding.Latin1.GetBytes(text.ToString());
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                $"<< /Length {content.Length} >>\nstream\n{Encoding.Latin1.GetString(content)}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);   // one byte per character in Latin-1
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
