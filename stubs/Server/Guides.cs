// Stand-in for the school server (see Program.cs): the Guides (study material) endpoints (handlers
// in class QuestionBank, see OnlineExams.cs). Chapters come from /papergenerator/getchapters
// (PaperGenerator.cs). A topic's guide, /uploads/guide_pdfs/<topic id>.pdf, is a PDF built when it
// is asked for from the topic's name and its "guide" text in the store.
using System.Text;
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Guides(WebApplication app, Store store) => QuestionBank.Guides(app, store);
    }

    public static partial class QuestionBank
    {
        internal static void Guides(WebApplication app, Store store)
        {
            app.MapGet("/Studymaterial/Getstudentsubjects", (HttpRequest q) => Locked(store, () =>
                Subjects(store, S(Accounts.User(store, Arg(q, "user_id"))?["course_id"]))));

            app.MapGet("/Studymaterial/Gettopics", (HttpRequest q) => Locked(store, () => Topics(store, Arg(q, "chapter_id"))));

            app.MapGet("/Studymaterial/Authenticateguides", (HttpRequest q) =>
                Accounts.SameDevice(store, Arg(q, "user_id"), Arg(q, "device_id")) ? R(200, "Authenticated") : R(201, "Logged in with a different device"));

            app.MapGet("/uploads/guide_pdfs/{file}", (string file) => Locked(store, () =>
            {
                var t = Topic(store, Path.GetFileNameWithoutExtension(file));
                return t == null || S(t["guide"]) == "" ? Results.NotFound() : Results.Bytes(Pdf(S(t["topic"]), S(t["guide"])), "application/pdf");
            }));
        }

        /// <summary>A one-page PDF (Helvetica, A4) showing the title and the text wrapped at 90 characters.</summary>
        public static byte[] Pdf(string title, string text)
        {
            var lines = new List<string> { title, "" };
            var line = "";
            foreach (var word in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Length + word.Length > 90) { lines.Add(line); line = ""; }
                line = line == "" ? word : line + " " + word;
            }
            lines.Add(line);
            var content = "BT /F1 12 Tf 50 800 Td 16 TL\n" + string.Concat(lines.Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '\n")) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>", $"<< /Length {content.Length} >>\nstream\n{content}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++) { offsets.Add(pdf.Length); pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n"); }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n").Append(string.Concat(offsets.Select(o => $"{o:D10} 00000 n \n")));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
