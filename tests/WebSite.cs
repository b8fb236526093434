/*
 * Runs the web application inside the test process and plays a simple browser against it. WebSite
 * copies the pages, config, assemblies and schema into a temporary folder and creates an ASP.NET
 * application domain there. WebHost lives in that domain and is reached through a remoting proxy;
 * it runs each request through a WorkerRequest and resets or queries the application's database.
 * Browser keeps the last page's HTML, rebuilds the form from that markup, posts __doPostBack
 * events and follows the scripts that open, replace or close windows. The tests share a static
 * connection string and one hosted database, so parallel runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Billing.Tests
{
    /// <summary>
    /// The web application hosted in this process (System.Web.Hosting) from a copy of src/ without
    /// the sample data, so that each test makes its own rows.
    /// </summary>
    public sealed class WebSite : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "tradewaste-" + Guid.NewGuid().ToString("N"));
        internal readonly WebHost Host;

        public WebSite()
        {
            // The src folder is three levels up from the test output folder.
            string sSource = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "src"));
            // Only pages, controls, config files, assemblies and the schema script are copied.
            // Paths containing /obj/, written with forward slashes, are skipped.
            foreach (string sFile in Directory.GetFiles(sSource, "*.*", SearchOption.AllDirectories)
                .Where(f => Regex.IsMatch(f, @"\.(aspx|ascx|config|dll)$|schema\.sql$") && !f.Contains("/obj/")))
            {
                string sTarget = Path.Combine(Folder, sFile.Substring(sSource.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(sTarget));
                File.Copy(sFile, sTarget);
            }
            // The test assembly goes into bin so that the new application domain can load WebHost,
            // the type CreateApplicationHost creates there.
            File.Copy(typeof(WebSite).Assembly.Location, Path.Combine(Folder, "bin", Path.GetFileName(typeof(WebSite).Assembly.Location)));
            // Host is a proxy, so its calls run in the application's domain and under that
            // domain's configuration.
            Host = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", Folder);
        }

        /// <summary>
        /// Starts from an empty database and makes the given rows.
        /// </summary>
        public void Rows(string p_sSql) { Host.Reset(p_sSql); }

        public object Scalar(string p_sSql) { return Host.Scalar(p_sSql); }

        /// <summary>
        /// Each opened window gets a new CookieJar and so starts without a session; the modals it
        /// opens share that jar.
        /// </summary>
        public Browser Open(string p_sUrl) { return new Browser(this, new CookieJar()).Get(p_sUrl); }

        public void Dispose() { Directory.Delete(Folder, true); }
    }

    /// <summary>
    /// One WebSite is built for the whole "web" collection and disposed after its last test.
    /// </summary>
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebSite> { }

    /// <summary>
    /// Runs requests in the application's domain.
    /// </summary>
    public class WebHost : MarshalByRefObject
    {
        /// <summary>
        /// A null lease never expires, so the proxy stays usable however long the run lasts.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        public string[] Process(string p_sMethod, string p_sUrl, string p_sBody, string p_sCookie)
        {
            // The leading slash is dropped and the rest is split at the first '?', because the
            // page is handed over relative to the application root, with the query apart.
            string[] sParts = p_sUrl.TrimStart('/').Split(new[] { '?' }, 2);
            StringWriter swOutput = new StringWriter();
            WorkerRequest objRequest = new WorkerRequest(sParts[0], sParts.Length > 1 ? sParts[1] : "", swOutput, p_sMethod, p_sBody, p_sCookie);
            // Processing may finish on another thread, so the call waits for EndOfRequest to
            // signal Done, giving up after 60 seconds.
            HttpRuntime.ProcessRequest(objRequest);
            objRequest.Done.WaitOne(TimeSpan.FromSeconds(60));
            // Returns the response text and the session cookie, keeping the caller's cookie when
            // the response set none.
            return new[] { swOutput.ToString(), objRequest.Cookie ?? p_sCookie };
        }

        public void Reset(string p_sSql)
        {
            // Deleting the file first means the following Open starts from no database, so no rows
            // from an earlier test remain.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "tradewaste.db"));
            using (Mono.Data.Sqlite.SqliteConnection objConnection = Database.Open())
            {
                Database.Execute(objConnection, null, p_sSql);
            }
        }

        public object Scalar(string p_sSql)
        {
            System.Data.DataTable dtResult = Database.Query(p_sSql);
            // Returns null for an empty result, and otherwise the first cell of the first row as a
            // string.
            return dtResult.Rows.Count == 0 ? null : Welririx.Core.Converter.CastToString(dtResult.Rows[0][0]);
        }
    }

    internal class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string m_sMethod;
        private readonly byte[] m_bBody;
        private readonly string m_sCookie;
        /// <summary>
        /// Set when the request ends; Process waits on it.
        /// </summary>
        public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// Holds the name=value part of the last Set-Cookie header, with its attributes dropped.
        /// </summary>
        public string Cookie;

        public WorkerRequest(string p_sPage, string p_sQuery, TextWriter p_twOutput, string p_sMethod, string p_sBody, string p_sCookie)
            : base(p_sPage, p_sQuery, p_twOutput)
        {
            m_sMethod = p_sMethod;
            // The body is sent as UTF-8, and a null body becomes empty.
            m_bBody = Encoding.UTF8.GetBytes(p_sBody ?? "");
            m_sCookie = p_sCookie;
        }

        public override string GetHttpVerbName() { return m_sMethod; }
        public override byte[] GetPreloadedEntityBody() { return m_bBody; }
        public override int GetPreloadedEntityBodyLength() { return m_bBody.Length; }
        public override int GetTotalEntityBodyLength() { return m_bBody.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override string GetKnownRequestHeader(int p_iIndex)
        {
            switch (p_iIndex)
            {
                // Only a POST declares a urlencoded form, which lets ASP.NET read the body as
                // posted form fields.
                case HeaderContentType: return m_sMethod == "POST" ? "application/x-www-form-urlencoded" : null;
                case HeaderContentLength: return m_bBody.Length.ToString();
                case HeaderCookie: return m_sCookie;
                default: return base.GetKnownRequestHeader(p_iIndex);
            }
        }

        /// <summary>
        /// Set-Cookie can arrive as a known or an unknown header, so both overrides keep it.
        /// </summary>
        public override void SendKnownResponseHeader(int p_iIndex, string p_sValue)
        {
            if (p_iIndex == HeaderSetCookie) { Cookie = p_sValue.Split(';')[0]; }
        }

        public override void SendUnknownResponseHeader(string p_sName, string p_sValue)
        {
            if (p_sName.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase)) { Cookie = p_sValue.Split(';')[0]; }
        }

        public override void EndOfRequest() { base.EndOfRequest(); Done.Set(); }
    }

    /// <summary>
    /// Shared by a window and the modals it opens, so they all stay in one session.
    /// </summary>
    public class CookieJar { public string Cookie; }

    /// <summary>
    /// One window: the last page it got, its form, and the scripts the framework sent.
    /// </summary>
    public class Browser
    {
        private readonly WebSite m_objSite;
        private readonly CookieJar m_objJar;
        public string Url;
        public string Html;

        public Browser(WebSite p_objSite, CookieJar p_objJar) { m_objSite = p_objSite; m_objJar = p_objJar; }

        public Browser Get(string p_sUrl) { return Send("GET", p_sUrl, null); }

        private Browser Send(string p_sMethod, string p_sUrl, string p_sBody)
        {
            string[] sResponse = m_objSite.Host.Process(p_sMethod, p_sUrl, p_sBody, m_objJar.Cookie);
            m_objJar.Cookie = sResponse[1];
            Url = p_sUrl;
            Html = sResponse[0];
            // A server error page fails the test at once, instead of showing up later as a missing
            // element.
            Assert.DoesNotContain("HttpUnhandledException", Html);
            return this;
        }

        /// <summary>
        /// The window a script of the last response opened in place of this one.
        /// </summary>
        public Browser Follow() { return Get(Script(@"location\.replace\(""([^""]*)""")); }

        /// <summary>
        /// The modal window the last response opened over this one.
        /// </summary>
        public Browser Modal() { return new Browser(m_objSite, m_objJar).Get(Script(@"__wxOpenModal\(""([^""]*)""")); }

        /// <summary>
        /// Returns the first capture of the pattern in the last response, with JavaScript-style
        /// escapes undone by Regex.Unescape. It asserts when the script is absent.
        /// </summary>
        private string Script(string p_sPattern)
        {
            Match objMatch = Regex.Match(Html, p_sPattern);
            Assert.True(objMatch.Success, "No " + p_sPattern + " in " + Url);
            return Regex.Unescape(objMatch.Groups[1].Value);
        }

        /// <summary>
        /// ClosedWithCall is true only when the window closed passing true, which the opener then
        /// acts on. Closed is true for any close.
        /// </summary>
        public bool ClosedWithCall { get { return Html.Contains("__wxClose(true)"); } }
        public bool Closed { get { return Html.Contains("__wxClose("); } }

        /// <summary>
        /// What the last response showed in message boxes.
        /// </summary>
        public string Alerts { get { return string.Join("\n", Regex.Matches(Html, @"(alert|confirm)\(""([^""]*)""").Cast<Match>().Select(m => Regex.Unescape(m.Groups[2].Value))); } }

        /// <summary>
        /// The message shown beside the control whose ID ends with the name.
        /// </summary>
        public string Message(string p_sID)
        {
            // The pattern runs from the element's id to the wxMsg span. Between them it allows the
            // rest of the tag, a textarea's content and closing tag, and one following lookup
            // button. The result is null when no message span follows.
            Match objMatch = Regex.Match(Html, "id=\"[^\"]*" + p_sID + "\"[^<]*(?:</textarea>)?(?:<input type=\"button\"[^>]*>)?<span class=\"wxMsg\"[^>]*>([^<]*)</span>");
            return objMatch.Success ? HttpUtility.HtmlDecode(objMatch.Groups[1].Value) : null;
        }

        private string Element(string p_sID)
        {
            // Matches the first input, textarea or select whose id is the name itself or ends with
            // '_' plus the name, the prefix a naming container adds. The name goes into the
            // pattern unescaped.
            Match objMatch = Regex.Match(Html, "<(input|textarea|select)[^>]*id=\"([^\"]*_)?" + p_sID + "\"[^>]*>");
            return objMatch.Success ? objMatch.Value : null;
        }

        public bool Shows(string p_sID) { return Element(p_sID) != null; }
        /// <summary>
        /// The element must be on the page.
        /// </summary>
        public bool IsEnabled(string p_sID) { return !Element(p_sID).Contains("disabled"); }

        public string Value(string p_sID)
        {
            string sElement = Element(p_sID);
            Assert.True(sElement != null, p_sID + " is not on " + Url);
            if (sElement.StartsWith("<textarea"))
            {
                // A textarea's value is its content, with the newline rendered right after the
                // opening tag dropped.
                return HttpUtility.HtmlDecode(Regex.Match(Html.Substring(Html.IndexOf(sElement) + sElement.Length), "^([^<]*)</textarea>").Groups[1].Value).TrimStart('\n');
            }
            if (sElement.Contains("type=\"checkbox\"")) { return sElement.Contains("checked") ? "on" : ""; }
            // A tag with no value attribute gives an empty string.
            return HttpUtility.HtmlDecode(Regex.Match(sElement, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>
        /// The visible text of a grid's cells, row by row.
        /// </summary>
        public string Grid(string p_sID)
        {
            // Without Singleline the pattern does not cross line breaks, so the table must be
            // rendered on one line. Only rows that open with a selector input cell are counted,
            // and that cell is left out of the result.
            string sTable = Regex.Match(Html, "<table id=\"([^\"]*_)?" + p_sID + "\".*?</table>").Value;
            return string.Join(";", Regex.Matches(sTable, "<tr><td><input[^>]*></td>(.*?)</tr>").Cast<Match>()
                .Select(m => string.Join("|", Regex.Matches(m.Groups[1].Value, "<td>(.*?)</td>").Cast<Match>().Select(c => HttpUtility.HtmlDecode(c.Groups[1].Value)))));
        }

        /// <summary>
        /// The form as a browser would post it, with the given boxes (by ID) set.
        /// </summary>
        private Dictionary<string, string> Form(string[] p_sFields)
        {
            Dictionary<string, string> dicForm = new Dictionary<string, string>();
            // Skips tags without a name, disabled tags and unticked radio buttons and checkboxes,
            // as a browser would.
            foreach (Match objMatch in Regex.Matches(Html, "<(input|textarea|select)[^>]*>", RegexOptions.Singleline))
            {
                string sElement = objMatch.Value;
                string sName = HttpUtility.HtmlDecode(Regex.Match(sElement, "name=\"([^\"]*)\"").Groups[1].Value);
                bool bRadioOrCheck = Regex.IsMatch(sElement, "type=\"(radio|checkbox)\"");
                if (sName == "" || sElement.Contains("disabled") || (bRadioOrCheck && !sElement.Contains("checked"))) { continue; }
                string sID = Regex.Match(sElement, "id=\"([^\"]*)\"").Groups[1].Value;
                Match objValue = Regex.Match(sElement, "value=\"([^\"]*)\"");
                // A select always posts an empty value. A tag without an id, or a ticked radio
                // button or checkbox, posts its value attribute or 'on'. Every other tag posts
                // what Value reads, so a textarea posts its content.
                dicForm[sName] = sElement.StartsWith("<select") ? "" : (sID == "" || bRadioOrCheck) ? (objValue.Success ? HttpUtility.HtmlDecode(objValue.Groups[1].Value) : "on") : Value(sID);
            }
            // Overrides come as ID and value pairs, and an odd last item is ignored. The posted
            // name is the first name attribute that contains the ID, searched in the element when
            // Element finds one and in the whole page otherwise. For gdResults$sel, the $ stops
            // Element from matching, so the whole page is searched.
            for (int i = 0; i + 1 < p_sFields.Length; i += 2)
            {
                Match objMatch = Regex.Match(Element(p_sFields[i]) ?? Html, "name=\"([^\"]*" + Regex.Escape(p_sFields[i]) + "[^\"]*)\"");
                dicForm[HttpUtility.HtmlDecode(objMatch.Groups[1].Value)] = p_sFields[i + 1];
            }
            return dicForm;
        }

        private Browser Post(string p_sOnClick, string[] p_sFields)
        {
            // Takes the event target and argument from a __doPostBack call in the decoded handler;
            // when there is none, both are empty.
            Match objCall = Regex.Match(HttpUtility.HtmlDecode(p_sOnClick), @"__doPostBack\('([^']*)','([^']*)'\)");
            Dictionary<string, string> dicForm = Form(p_sFields);
            dicForm["__EVENTTARGET"] = objCall.Groups[1].Value;
            dicForm["__EVENTARGUMENT"] = objCall.Groups[2].Value;
            // The form's action is made root-relative by trimming its leading dots and slashes.
            string sAction = HttpUtility.HtmlDecode(Regex.Match(Html, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value);
            return Send("POST", "/" + sAction.TrimStart('.', '/'), string.Join("&", dicForm.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value))));
        }

        /// <summary>
        /// Clicks the button with that text, or whose ID ends with it, after setting the given boxes
        /// (ID, value, ...) and, for a grid, its selected row ("gdX$sel", key).
        /// </summary>
        public Browser Click(string p_sButton, params string[] p_sFields)
        {
            // Matches the first button input whose value is the text or whose id ends with it.
            Match objButton = Regex.Match(Html, "<input type=\"button\"[^>]*(value=\"" + Regex.Escape(p_sButton) + "\"|id=\"[^\"]*" + Regex.Escape(p_sButton) + "\")[^>]*>");
            Assert.True(objButton.Success, "No button " + p_sButton + " on " + Url);
            return Post(Regex.Match(objButton.Value, "onclick=\"([^\"]*)\"").Groups[1].Value, p_sFields);
        }

        /// <summary>
        /// Types into a box and leaves it, which fires its text change.
        /// </summary>
        public Browser Type(string p_sID, string p_sText, params string[] p_sFields)
        {
            // The box's own ID and text come first, followed by any extra pairs, and the post
            // fires the box's onchange handler.
            return Post(Regex.Match(Element(p_sID), "onchange=\"([^\"]*)\"").Groups[1].Value, new[] { p_sID, p_sText }.Concat(p_sFields).ToArray());
        }

        /// <summary>
        /// After a modal closed with a call, the opener posts back to run it.
        /// </summary>
        public Browser ModalClosed() { return Post("__doPostBack('__modalclose','')", new string[0]); }
    }
}
