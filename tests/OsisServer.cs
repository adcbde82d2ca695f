/*
 * Builds two OSIS documents once, at construction, from the chapter and verse rows of a SQLite
 * asset, and serves them through an HttpListener on a background thread. The port comes from
 * letting the system bind a TcpListener to port 0 and then releasing it for the HttpListener.
 * VerseText is public, so tests can predict the text of any verse. Dispose closes the listener,
 * which makes the waiting GetContext throw and ends the serving loop.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;
using static SylaVo.BusinessLogic.Constants;

namespace SylaVo.Tests
{
    // Serves OSIS translations from 127.0.0.1 on a free port, made from the asset's chapter and
    // verse rows: /good.xml has every verse, /short.xml lacks the last one; any other path is 404.
    public sealed class OsisServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly byte[] good, shortOne;
        public readonly string Root;

        public OsisServer(string assetPath)
        {
            good = Encoding.UTF8.GetBytes(Osis(assetPath, "Test Bible", "tb", false));
            shortOne = Encoding.UTF8.GetBytes(Osis(assetPath, "Short Bible", "sb", true));
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            Root = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Root);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Gen.1.3 alone gets real wording, so searches have one verse to find; every other verse
        /// reads "text of" and its id, for example "text of John.3.16".
        /// </summary>
        public static string VerseText(string osisId) { return osisId == "Gen.1.3" ? "And God said, Let there be light" : "text of " + osisId; }

        static string Osis(string assetPath, string title, string identifier, bool dropLast)
        {
            // Inverts OsisBooks, which is keyed by OSIS book name, so a row's book number gives
            // the name used in osisID.
            var books = OsisBooks.ToDictionary(b => (int)b.Value, b => b.Key);
            var osis = new StringBuilder("<osis xmlns=\"http://www.bibletechnologies.net/2003/OSIS/namespace\"><osisText><header><work>" +
                $"<title>{title}</title><identifier>{identifier}</identifier><description>Made for the tests</description></work></header>");
            using var db = new SqliteConnection("Data Source=" + assetPath + ";Mode=ReadOnly;Pooling=False");
            db.Open();
            using var command = db.CreateCommand();
            // Ordering by verse id keeps the asset's order, so each book and chapter comes as one
            // run and is opened and closed once.
            command.CommandText = "SELECT c.book_number, c.number, v.number FROM verse v JOIN chapter c ON c._id = v.chapter_id ORDER BY v._id";
            using var rows = command.ExecuteReader();
            int book = 0, chapter = 0;
            var verses = new System.Collections.Generic.List<(int, int, int)>();
            while (rows.Read()) verses.Add((rows.GetInt32(0), rows.GetInt32(1), rows.GetInt32(2)));
            // short.xml drops only the final verse, so it holds one fewer verse than good.xml.
            if (dropLast) verses.RemoveAt(verses.Count - 1);
            foreach (var (b, c, v) in verses)
            {
                // A new book closes the open chapter and book div, unless it is the first book,
                // and then opens its own div.
                if (b != book) osis.Append((book == 0 ? "" : "</chapter></div>") + $"<div osisID=\"{books[b]}\">");
                // A new chapter in the same book closes the previous chapter first; when the book
                // also changed, that chapter was already closed above. For Gen.1.31 followed by
                // Gen.2.1, this emits </chapter><chapter osisID="Gen.2">.
                if (b != book || c != chapter) osis.Append((b == book ? "</chapter>" : "") + $"<chapter osisID=\"{books[b]}.{c}\">");
                book = b;
                chapter = c;
                var id = $"{books[b]}.{c}.{v}";
                osis.Append($"<verse osisID=\"{id}\">{VerseText(id)}</verse>");
            }
            return osis.Append("</chapter></div></osisText></osis>").ToString();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Closing the listener makes GetContext throw one of these, which ends the thread.
                try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
                // Only the exact paths /good.xml and /short.xml get a body; any other path answers
                // 404 with no body.
                var body = context.Request.Url.AbsolutePath == "/good.xml" ? good : context.Request.Url.AbsolutePath == "/short.xml" ? shortOne : null;
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }
    }
}
