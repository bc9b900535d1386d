// CompetitionServer: a stand-in for the swimming federation's competition web service
// ("CMS_soap_competitionService", SOAP 1.1 rpc/encoded) that GalneRio calls through the generated proxy
// in src/WSIService. Nobody can reach the real server from here. This program was written for this
// project from the proxy's calls (src/WSIService/CMS_soap_competitionService.cs, WSIService.cs) and from the way
// src/Service/WSIDataAccessService.cs reads the answers. It is not the federation's server and it
// contains none of that server's code.
//
// It serves its data file (CompetitionData.xml: users, clubs, licensees, categories, events, races and
// their entries) and keeps the state of the calls it receives. login opens a session cookie,
// getClubId answers the club of the session's user, and addResult appends each accepted result to
// results.txt beside the data file. Every answer is built from that data and nothing is canned.
// The data file is read again when it changes on disk.
//
// Usage:   mono CompetitionServer.exe <port> [dataFile]
// It listens on the loopback only, at http://127.0.0.1:<port>/ (also matched as http://localhost:<port>/), and
// accepts any path. Point the client at, e.g.,
// http://127.0.0.1:<port>/soap/soapServer.php. With no dataFile it uses CompetitionData.xml from the
// current directory, or failing that the one beside the exe.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace CompetitionServer
{
    /// <summary>Namespaces and SOAP types as the proxy declares them.</summary>
    internal static class Wire
    {
        // Binding namespace, the rpc Request/ResponseNamespace and the SoapType namespace of every Soap*
        // class except SoapEvent (CMS_soap_competitionService.cs).
        public const string ServiceNs = "https://www.webservice.example/soap/soapServer.php";
        // SoapEvent's own SoapTypeAttribute namespace (WSIService.cs).
        public const string EventNs = "https://www.lifesaving-federation.example/soap/soapServer.php";

        public static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";
        public static readonly XNamespace Enc = "http://schemas.xmlsoap.org/soap/encoding/";
        public static readonly XNamespace Xsd = "http://www.w3.org/2001/XMLSchema";
        public static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>
        /// Scalar members of each Soap* class, in declaration order. A ":int" suffix marks an
        /// int? member (xsd:int); the others are strings (xsd:string). Array members are added
        /// by the handlers.
        /// </summary>
        public static readonly Dictionary<string, string[]> Members = new Dictionary<string, string[]>
        {
            { "SoapClub", new[] { "id:int", "name", "full_name", "affiliation:int" } },
            { "SoapEvent", new[] { "id:int", "nom", "club:int", "lieu", "bassin:int", "planEau:int", "debut", "fin",
                                   "specialite:int", "limiteEngagement", "tarifs", "description", "nbOfficiels:int",
                                   "statut:int", "year" } },
            { "SoapEpreuve", new[] { "id:int", "nom", "type", "genre", "distance:int", "unite", "nombre:int", "annee:int" } },
            { "SoapCategorie", new[] { "id:int", "nom", "naiss_max:int", "naiss_min:int", "annee:int" } },
            { "SoapEquipe", new[] { "id:int" } },
            { "SoapEngagement", new[] { "type", "numero", "nom", "prenom", "nationnalite:int", "dateNaissance",
                                        "lieuNaissance", "dptNaissance", "sexe", "adresse", "adresse_suite", "code_postal",
                                        "ville", "pays", "telephone", "portable", "email", "perf", "club:int",
                                        "clubInviteId:int", "clubInviteName" } },
            // SoapLicencie has no fields anyone reads, so its shape is unknown. It is answered with the
            // person fields of the licensees, and without xsi:type on the members, so that whatever member
            // types the rebuilt class declares are read as they are.
            { "SoapLicencie", new[] { "numero", "nom", "prenom", "sexe", "dateNaissance", "nationnalite", "club", "type",
                                      "lieuNaissance", "dptNaissance", "adresse", "adresse_suite", "code_postal", "ville",
                                      "pays", "telephone", "portable", "email" } },
        };

        public static readonly HashSet<string> UntypedMembers = new HashSet<string> { "SoapLicencie" };

        public static string Member(string spec, out bool isInt)
        {
            isInt = spec.EndsWith(":int", StringComparison.Ordinal);
            return isInt ? spec.Substring(0, spec.Length - 4) : spec;
        }
    }

    /// <summary>A SOAP fault to send back as HTTP 500.</summary>
    internal sealed class SoapFault : Exception
    {
        public readonly string Code;
        public SoapFault(string code, string message) : base(message) { Code = code; }
    }

    /// <summary>The data file, checked on load.</summary>
    internal sealed class CompetitionData
    {
        public XElement Root;
        public List<XElement> Users = new List<XElement>();
        public List<XElement> Clubs = new List<XElement>();
        public List<XElement> Licencies = new List<XElement>();
        public List<XElement> Events = new List<XElement>();
        public Dictionary<string, XElement> LicencieByNumero = new Dictionary<string, XElement>();
        public Dictionary<string, XElement> CategoryById = new Dictionary<string, XElement>();
        /// <summary>SoapType name → namespace. The defaults follow the proxy; the data file may override them.</summary>
        public Dictionary<string, string> TypeNs = new Dictionary<string, string>();
        public List<string> Warnings = new List<string>();

        static readonly Regex PerfRx = new Regex("^[0-9]{2}'[0-5][0-9]\"[0-9]{2}$");
        static readonly char[] BadFileChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        public static string A(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? null : a.Value;
        }

        public XElement FindEvent(int id)
        {
            return Events.FirstOrDefault(e => A(e, "id") == id.ToString(CultureInfo.InvariantCulture));
        }

        public static XElement FindEpreuve(XElement evt, int id)
        {
            return evt.Elements("epreuve").FirstOrDefault(e => A(e, "id") == id.ToString(CultureInfo.InvariantCulture));
        }

        public IEnumerable<XElement> CategoriesOf(XElement epreuve)
        {
            foreach (XElement inline in epreuve.Elements("categorie"))
                yield return inline;
            string refs = A(epreuve, "categories");
            if (refs == null) yield break;
            foreach (string id in refs.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                yield return CategoryById[id];
        }

        /// <summary>Loads and checks the file. Problems the proxy cannot read at all throw; the others become warnings.</summary>
        public static CompetitionData Load(string path)
        {
            var d = new CompetitionData();
            d.Root = XDocument.Load(path, LoadOptions.SetLineInfo).Root;
            if (d.Root == null || d.Root.Name.LocalName != "competitionServer")
                throw new InvalidDataException("the root element must be <competitionServer>");

            foreach (string t in Wire.Members.Keys) d.TypeNs[t] = Wire.ServiceNs;
            d.TypeNs["SoapEvent"] = Wire.EventNs;
            foreach (XElement t in d.Root.Elements("soapTypes").Elements("type"))
                d.TypeNs[Req(t, "name")] = Req(t, "namespace");

            d.Users = d.Root.Elements("users").Elements("user").ToList();
            d.Clubs = d.Root.Elements("clubs").Elements("club").ToList();
            d.Licencies = d.Root.Elements("licencies").Elements("licencie").ToList();
            d.Events = d.Root.Elements("events").Elements("event").ToList();

            // Every member that the proxy declares as int? must be an integer when present.
            CheckInts(d.Clubs, "SoapClub");
            CheckInts(d.Events, "SoapEvent");
            CheckInts(d.Events.Elements("epreuve"), "SoapEpreuve");
            CheckInts(d.Root.Elements("categories").Elements("categorie"), "SoapCategorie");
            CheckInts(d.Events.Elements("epreuve").Elements("categorie"), "SoapCategorie");
            CheckInts(d.Events.Elements("epreuve").Elements("equipe"), "SoapEquipe");
            CheckInts(d.Licencies, "SoapEngagement");
            CheckInts(d.Events.Elements("epreuve").Elements("equipe").Elements("invite"), "SoapEngagement");

            var clubIds = new HashSet<string>();
            foreach (XElement c in d.Clubs)
            {
                if (!clubIds.Add(Req(c, "id"))) d.Warn(c, "duplicate club id");
                foreach (string f in new[] { "name", "full_name", "affiliation" })
                    if (A(c, f) == null) d.Warn(c, "club without " + f + " (Club.ToXmi needs it)");
            }
            if (d.Clubs.Count == 0) d.Warn(d.Root, "no club: the client needs getClubs to be non-empty");

            foreach (XElement u in d.Users)
            {
                Req(u, "login"); Req(u, "password");
                if (!clubIds.Contains(Req(u, "club"))) d.Warn(u, "user's club is not among the clubs");
                ReqInt(u, "club");
            }

            foreach (XElement c in d.Root.Elements("categories").Elements("categorie"))
            {
                string id = Req(c, "id");
                if (d.CategoryById.ContainsKey(id)) d.Warn(c, "duplicate category id " + id);
                d.CategoryById[id] = c;
                CheckCategory(d, c);
            }

            foreach (XElement l in d.Licencies)
            {
                string numero = Req(l, "numero");
                if (numero != numero.Trim() || numero.IndexOf('&') >= 0)
                    d.Warn(l, "licence number must be trimmed and without entities (the client compares it raw)");
                if (d.LicencieByNumero.ContainsKey(numero)) d.Warn(l, "duplicate licence number " + numero);
                d.LicencieByNumero[numero] = l;
                if (!clubIds.Contains(Req(l, "club"))) d.Warn(l, "licensee's club is not among the clubs");
                Req(l, "nom"); Req(l, "prenom");
                CheckBirth(d, l);
                string sexe = Req(l, "sexe");
                if (sexe != "Homme" && sexe != "Femme") d.Warn(l, "sexe must be Homme or Femme (Enum.Parse of Gender)");
            }

            var eventIds = new HashSet<string>();
            var epreuveIds = new HashSet<string>();
            foreach (XElement e in d.Events)
            {
                if (!eventIds.Add(Req(e, "id"))) d.Warn(e, "duplicate event id");
                string nom = Req(e, "nom");
                if (nom.IndexOfAny(BadFileChars) >= 0) d.Warn(e, "event nom becomes a folder and file name: no \\ / : * ? \" < > |");
                if (!clubIds.Contains(Req(e, "club"))) d.Warn(e, "organizer club is not among the clubs");
                foreach (string f in new[] { "debut", "fin", "limiteEngagement" })
                {
                    DateTime unused;
                    if (!DateTime.TryParseExact(Req(e, f), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out unused))
                        d.Warn(e, f + " should be yyyy-MM-dd (the client parses it with the current culture)");
                }
                foreach (string f in new[] { "bassin", "planEau", "specialite", "nbOfficiels" }) ReqInt(e, f);
                int year;
                if (!int.TryParse(Req(e, "year"), NumberStyles.None, CultureInfo.InvariantCulture, out year))
                    d.Warn(e, "year must be a digit string (Int32.Parse)");
                foreach (string f in new[] { "lieu", "description", "tarifs" })
                    if (A(e, f) == null) d.Warn(e, f + " missing (written as an attribute by the client: send \"\")");

                foreach (XElement ep in e.Elements("epreuve"))
                {
                    string epId = Req(ep, "id");
                    if (!epreuveIds.Add(epId)) d.Warn(ep, "race id " + epId + " used twice");
                    Req(ep, "nom"); Req(ep, "type"); Req(ep, "unite");
                    string genre = Req(ep, "genre");
                    if (genre != "Homme" && genre != "Femme") d.Warn(ep, "genre must be Homme or Femme (Enum.Parse of Gender)");
                    ReqInt(ep, "distance"); ReqInt(ep, "annee");
                    int nombre = ReqInt(ep, "nombre");

                    List<XElement> cats;
                    try { cats = d.CategoriesOf(ep).ToList(); }
                    catch (KeyNotFoundException) { throw Bad(ep, "categories refers to an unknown category id"); }
                    foreach (XElement c in ep.Elements("categorie")) CheckCategory(d, c);
                    if (cats.Count == 0) d.Warn(ep, "race without categories");

                    var teamIds = new HashSet<string>();
                    foreach (XElement team in ep.Elements("equipe"))
                    {
                        if (!teamIds.Add(Req(team, "id"))) d.Warn(team, "team id used twice in this race");
                        List<XElement> members = team.Elements().Where(m => m.Name == "membre" || m.Name == "invite").ToList();
                        if (members.Count == 0) d.Warn(team, "team without members (the client reads the first member's club)");
                        if (members.Count != nombre) d.Warn(team, "team has " + members.Count + " members, the race's nombre is " + nombre);
                        if (A(team, "club") != null) d.Warn(team, "a team's club comes from its first member; the club attribute is ignored");
                        foreach (XElement m in members)
                        {
                            CheckPerf(d, m, A(m, "perf") ?? A(team, "perf"));
                            if (m.Name == "invite")
                            {
                                Req(m, "nom"); Req(m, "prenom"); CheckBirth(d, m); Req(m, "clubInviteName");
                                d.Warn(m, "guest entry: the client gives guests no category, which breaks sending their results");
                                continue;
                            }
                            string numero = Req(m, "numero");
                            XElement lic;
                            if (!d.LicencieByNumero.TryGetValue(numero, out lic)) throw Bad(m, "unknown licence number " + numero);
                            int by = BirthYear(lic);
                            if (by > 0 && !cats.Any(c => ReqInt(c, "naiss_min") <= by && by <= ReqInt(c, "naiss_max")))
                                d.Warn(m, "birth year " + by + " of " + numero + " is in none of the race's categories");
                            if (nombre == 1 && A(lic, "sexe") != genre) d.Warn(m, numero + " is entered in a race of the other gender");
                        }
                    }
                }
            }
            return d;
        }

        static void CheckCategory(CompetitionData d, XElement c)
        {
            Req(c, "id"); Req(c, "nom");
            int min = ReqInt(c, "naiss_min"), max = ReqInt(c, "naiss_max");
            ReqInt(c, "annee");
            if (min > max) d.Warn(c, "naiss_min (earliest birth year) is after naiss_max");
        }

        static void CheckBirth(CompetitionData d, XElement e)
        {
            if (BirthYear(e) == 0) d.Warn(e, "dateNaissance must be dd/MM/yyyy (ParseExact)");
        }

        static int BirthYear(XElement e)
        {
            DateTime dt;
            return DateTime.TryParseExact(A(e, "dateNaissance") ?? "", "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)
                ? dt.Year : 0;
        }

        static void CheckPerf(CompetitionData d, XElement e, string perf)
        {
            if (string.IsNullOrEmpty(perf) || perf == "Membre du collectif (NT)") return;
            string decoded = WebUtility.HtmlDecode(perf);
            if (!PerfRx.IsMatch(decoded)) d.Warn(e, "perf \"" + perf + "\" is not mm'ss\"ff");
        }

        static void CheckInts(IEnumerable<XElement> elements, string type)
        {
            foreach (XElement e in elements)
                foreach (string spec in Wire.Members[type])
                {
                    bool isInt;
                    string name = Wire.Member(spec, out isInt);
                    int unused;
                    if (isInt && A(e, name) != null && !int.TryParse(A(e, name), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out unused))
                        throw Bad(e, name + " must be an integer (xsd:int)");
                }
        }

        static string Req(XElement e, string name)
        {
            string v = A(e, name);
            if (v == null) throw Bad(e, "<" + e.Name + "> needs the attribute " + name);
            return v;
        }

        static int ReqInt(XElement e, string name)
        {
            int v;
            if (!int.TryParse(Req(e, name), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out v))
                throw Bad(e, name + " must be an integer");
            return v;
        }

        static Exception Bad(XElement e, string message)
        {
            return new InvalidDataException("line " + ((IXmlLineInfo)e).LineNumber + ": " + message);
        }

        void Warn(XElement e, string message)
        {
            Warnings.Add("line " + ((IXmlLineInfo)e).LineNumber + ": " + message);
        }
    }

    /// <summary>Builds rpc/encoded answers the way the proxy reads them.</summary>
    internal sealed class Encoder
    {
        readonly CompetitionData _data;
        readonly Dictionary<string, string> _prefixByNs = new Dictionary<string, string>();

        public Encoder(CompetitionData data)
        {
            _data = data;
            _prefixByNs[Wire.ServiceNs] = "tns";
            int n = 1;
            foreach (string ns in data.TypeNs.Values.Distinct())
                if (!_prefixByNs.ContainsKey(ns)) _prefixByNs[ns] = "ns" + n++;
        }

        public string QName(string type)
        {
            return _prefixByNs[_data.TypeNs[type]] + ":" + type;
        }

        XElement Root(XElement body)
        {
            var env = new XElement(Wire.Env + "Envelope",
                new XAttribute(XNamespace.Xmlns + "SOAP-ENV", Wire.Env.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "SOAP-ENC", Wire.Enc.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "xsd", Wire.Xsd.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "xsi", Wire.Xsi.NamespaceName));
            foreach (KeyValuePair<string, string> p in _prefixByNs)
                env.Add(new XAttribute(XNamespace.Xmlns + p.Value, p.Key));
            env.Add(new XAttribute(Wire.Env + "encodingStyle", Wire.Enc.NamespaceName));
            env.Add(new XElement(Wire.Env + "Body", body));
            return env;
        }

        /// <summary>&lt;tns:opResponse&gt;&lt;return …&gt;…&lt;/return&gt;&lt;/tns:opResponse&gt;, return unqualified.</summary>
        public XElement Response(string op, XElement ret)
        {
            return Root(new XElement(XName.Get(op + "Response", Wire.ServiceNs), ret));
        }

        public XElement Fault(string code, string message)
        {
            return Root(new XElement(Wire.Env + "Fault",
                new XElement("faultcode", "SOAP-ENV:" + code),
                new XElement("faultstring", message)));
        }

        public static XElement Scalar(string name, string xsdType, string value)
        {
            return new XElement(name, new XAttribute(Wire.Xsi + "type", "xsd:" + xsdType), value);
        }

        /// <summary>
        /// A struct whose scalar members come from the attributes of a data element, with the same
        /// names as the C# members. Absent attributes are left out, which the proxy reads as null.
        /// </summary>
        public XElement Struct(string elementName, string type, Func<string, string> value, params XElement[] extra)
        {
            bool typed = !Wire.UntypedMembers.Contains(type);
            var s = new XElement(elementName, new XAttribute(Wire.Xsi + "type", QName(type)));
            foreach (string spec in Wire.Members[type])
            {
                bool isInt;
                string name = Wire.Member(spec, out isInt);
                string v = value(name);
                if (v == null) continue;
                s.Add(typed ? Scalar(name, isInt ? "int" : "string", v) : new XElement(name, v));
            }
            s.Add(extra);
            return s;
        }

        /// <summary>SOAP-ENC:Array with arrayType="p:SoapX[n]", p bound to SoapX's own namespace.</summary>
        public XElement Array(string elementName, string itemType, IEnumerable<XElement> items)
        {
            List<XElement> list = items.ToList();
            return new XElement(elementName,
                new XAttribute(Wire.Xsi + "type", "SOAP-ENC:Array"),
                new XAttribute(Wire.Enc + "arrayType", QName(itemType) + "[" + list.Count.ToString(CultureInfo.InvariantCulture) + "]"),
                list);
        }
    }

    internal sealed class Server
    {
        const string SessionCookie = "PHPSESSID";

        readonly string _dataPath;
        readonly string _resultsPath;
        CompetitionData _data;
        DateTime _dataStamp;
        readonly Dictionary<string, string> _sessions = new Dictionary<string, string>(); // session id → user login

        public Server(string dataPath)
        {
            _dataPath = Path.GetFullPath(dataPath);
            _resultsPath = Path.Combine(Path.GetDirectoryName(_dataPath), "results.txt");
            Reload(true);
        }

        public string ResultsPath { get { return _resultsPath; } }

        void Reload(bool first)
        {
            DateTime stamp = File.GetLastWriteTimeUtc(_dataPath);
            try
            {
                CompetitionData d = CompetitionData.Load(_dataPath);
                _data = d;
                _dataStamp = stamp;
                Console.WriteLine("{0} {1}: {2} users, {3} clubs, {4} licensees, {5} events, {6} races, {7} teams",
                    first ? "Loaded" : "Reloaded", _dataPath, d.Users.Count, d.Clubs.Count, d.Licencies.Count, d.Events.Count,
                    d.Events.Elements("epreuve").Count(), d.Events.Elements("epreuve").Elements("equipe").Count());
                foreach (string w in d.Warnings) Console.WriteLine("  warning: " + w);
            }
            catch (Exception ex) when (!first)
            {
                _dataStamp = stamp;
                Console.WriteLine("Data file not reloaded, keeping the previous data: " + ex.Message);
            }
        }

        public void Run(int port)
        {
            var listener = new HttpListener();
            // Loopback only. The "localhost" prefix is there so that a client URL written with
            // localhost (Host: localhost:<port>) is matched as well.
            listener.Prefixes.Add("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
            listener.Prefixes.Add("http://localhost:" + port.ToString(CultureInfo.InvariantCulture) + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:{0}/ and http://localhost:{0}/ (e.g. http://127.0.0.1:{0}/soap/soapServer.php); results go to {1}",
                port, _resultsPath);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try { Handle(ctx); }
                catch (Exception ex) { Console.WriteLine("error: " + ex); }
                finally { try { ctx.Response.Close(); } catch (Exception) { } }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            if (File.GetLastWriteTimeUtc(_dataPath) != _dataStamp) Reload(false);
            var encoder = new Encoder(_data);
            string op = "?";
            string session = SessionOf(ctx.Request);
            XElement answer;
            int status = 200;
            try
            {
                if (ctx.Request.HttpMethod != "POST")
                    throw new SoapFault("Client", "Only SOAP POST requests are served (got " + ctx.Request.HttpMethod + ")");
                XDocument doc;
                try { doc = XDocument.Load(ctx.Request.InputStream); }
                catch (XmlException ex) { throw new SoapFault("Client", "Malformed request XML: " + ex.Message); }
                XElement body = doc.Root == null ? null : doc.Root.Element(Wire.Env + "Body");
                if (body == null) throw new SoapFault("Client", "No SOAP 1.1 Envelope/Body in the request");
                XElement call = body.Elements().FirstOrDefault(e => e.Attribute(Wire.Enc + "root") == null || e.Attribute(Wire.Enc + "root").Value != "0");
                if (call != null) op = call.Name.LocalName;
                else
                {
                    string action = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
                    int hash = action.LastIndexOf('#');
                    if (hash < 0) throw new SoapFault("Client", "Empty SOAP Body and no operation in SOAPAction");
                    op = action.Substring(hash + 1);
                    call = new XElement(op);
                }
                var args = new Args(call, body);
                answer = Dispatch(op, args, encoder, ctx, ref session);
            }
            catch (SoapFault f)
            {
                status = 500;
                answer = encoder.Fault(f.Code, f.Message);
                Console.WriteLine("{0:HH:mm:ss} {1} -> fault {2}: {3}", DateTime.Now, op, f.Code, f.Message);
            }

            byte[] bytes;
            using (var ms = new MemoryStream())
            {
                var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = false };
                using (XmlWriter w = XmlWriter.Create(ms, settings))
                    new XDocument(new XDeclaration("1.0", "UTF-8", null), answer).Save(w);
                bytes = ms.ToArray();
            }
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static string SessionOf(HttpListenerRequest request)
        {
            string header = request.Headers["Cookie"];
            if (header == null) return null;
            foreach (string part in header.Split(';', ','))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim() == SessionCookie) return part.Substring(eq + 1).Trim().Trim('"');
            }
            return null;
        }

        XElement UserOf(string session)
        {
            string login;
            if (session == null || !_sessions.TryGetValue(session, out login)) return null;
            return _data.Users.FirstOrDefault(u => CompetitionData.A(u, "login") == login);
        }

        XElement Dispatch(string op, Args args, Encoder enc, HttpListenerContext ctx, ref string session)
        {
            Func<XElement, Func<string, string>> attrs = e => n => CompetitionData.A(e, n);
            switch (op)
            {
                case "login":
                {
                    string login = args.Str("login"), password = args.Str("password");
                    XElement user = _data.Users.FirstOrDefault(u =>
                        CompetitionData.A(u, "login") == login && CompetitionData.A(u, "password") == password);
                    if (session != null) _sessions.Remove(session);
                    if (user != null)
                    {
                        session = Guid.NewGuid().ToString("N");
                        _sessions[session] = login;
                        ctx.Response.Headers.Add("Set-Cookie", SessionCookie + "=" + session + "; path=/");
                    }
                    Log(op, "login=" + login, user != null ? "true (club " + CompetitionData.A(user, "club") + ")" : "false");
                    return enc.Response(op, Encoder.Scalar("return", "boolean", user != null ? "true" : "false"));
                }
                case "getClubs":
                {
                    Log(op, "", _data.Clubs.Count + " clubs");
                    return enc.Response(op, enc.Array("return", "SoapClub", _data.Clubs.Select(c => enc.Struct("item", "SoapClub", attrs(c)))));
                }
                case "getClubId":
                {
                    XElement user = UserOf(session);
                    if (user == null) throw new SoapFault("Client", "Not logged in: call login first");
                    Log(op, "user=" + CompetitionData.A(user, "login"), CompetitionData.A(user, "club"));
                    return enc.Response(op, Encoder.Scalar("return", "int", CompetitionData.A(user, "club")));
                }
                case "getEvents":
                {
                    Log(op, "", _data.Events.Count + " events");
                    return enc.Response(op, enc.Array("return", "SoapEvent", _data.Events.Select(e => enc.Struct("item", "SoapEvent", attrs(e)))));
                }
                case "getLicensed":
                {
                    Log(op, "", _data.Licencies.Count + " licensees");
                    return enc.Response(op, enc.Array("return", "SoapLicencie", _data.Licencies.Select(l =>
                        enc.Struct("item", "SoapLicencie", n => n == "type" ? "licencie" : CompetitionData.A(l, n)))));
                }
                case "getEpreuves":
                {
                    int idCompetition = args.Int("idCompetition");
                    XElement evt = _data.FindEvent(idCompetition);
                    List<XElement> races = evt == null ? new List<XElement>() : evt.Elements("epreuve").ToList();
                    Log(op, "idCompetition=" + idCompetition, evt == null ? "unknown event: 0 races" : races.Count + " races");
                    return enc.Response(op, enc.Array("return", "SoapEpreuve", races.Select(ep =>
                        enc.Struct("item", "SoapEpreuve", attrs(ep),
                            enc.Array("categories", "SoapCategorie",
                                _data.CategoriesOf(ep).Select(c => enc.Struct("item", "SoapCategorie", attrs(c))))))));
                }
                case "getEngagements":
                {
                    int idEpreuve = args.Int("idEpreuve"), idCompetition = args.Int("idCompetition");
                    XElement evt = _data.FindEvent(idCompetition);
                    XElement ep = evt == null ? null : CompetitionData.FindEpreuve(evt, idEpreuve);
                    List<XElement> teams = ep == null ? new List<XElement>() : ep.Elements("equipe").ToList();
                    Log(op, "idEpreuve=" + idEpreuve + " idCompetition=" + idCompetition,
                        ep == null ? "unknown event or race: 0 teams" : teams.Count + " teams");
                    return enc.Response(op, enc.Array("return", "SoapEquipe", teams.Select(t =>
                        enc.Struct("item", "SoapEquipe", attrs(t),
                            enc.Array("engagements", "SoapEngagement",
                                t.Elements().Where(m => m.Name == "membre" || m.Name == "invite").Select(m => Engagement(enc, t, m)))))));
                }
                case "addResult":
                    return AddResult(op, args, enc, session);
                default:
                    throw new SoapFault("Client", "Operation '" + op + "' is not defined by this service");
            }
        }

        /// <summary>One SoapEngagement: a licensee from the licensee list (membre numero=…) or a guest given inline (invite …).</summary>
        XElement Engagement(Encoder enc, XElement team, XElement member)
        {
            string perf = CompetitionData.A(member, "perf") ?? CompetitionData.A(team, "perf");
            if (member.Name == "invite")
                return enc.Struct("item", "SoapEngagement",
                    n => n == "type" ? "invite" : n == "perf" ? perf : CompetitionData.A(member, n));
            XElement lic = _data.LicencieByNumero[CompetitionData.A(member, "numero")];
            return enc.Struct("item", "SoapEngagement",
                n => n == "type" ? "licencie" : n == "perf" ? perf : CompetitionData.A(lic, n));
        }

        static readonly string[] ResultParams =
        {
            "iCompetitionId:int", "iEpreuveId:int", "iCategoryId:int", "sLicenceNumber", "sTeam", "sTime", "iPosition:int",
            "iClub:int", "sGenre", "sNameClub", "sEpreuveName", "iEpreuveType:int", "bFinalResult:bool"
        };

        XElement AddResult(string op, Args args, Encoder enc, string session)
        {
            var values = new List<KeyValuePair<string, string>>();
            foreach (string spec in ResultParams)
            {
                string[] p = spec.Split(':');
                string v = p.Length == 1 ? args.Str(p[0]) : p[1] == "int" ? args.Int(p[0]).ToString(CultureInfo.InvariantCulture)
                         : args.Bool(p[0]) ? "true" : "false";
                values.Add(new KeyValuePair<string, string>(p[0], v));
            }
            int eventId = int.Parse(values[0].Value, CultureInfo.InvariantCulture);
            int epreuveId = int.Parse(values[1].Value, CultureInfo.InvariantCulture);
            string argText = string.Join(" ", values.Select(kv => kv.Key + "=" + Escape(kv.Value)));

            XElement user = UserOf(session);
            XElement evt = _data.FindEvent(eventId);
            string refusal = user == null ? "not logged in"
                           : evt == null ? "unknown event " + eventId
                           : CompetitionData.FindEpreuve(evt, epreuveId) == null ? "unknown race " + epreuveId + " in event " + eventId
                           : null;
            if (refusal != null)
            {
                Log(op, argText, "false (" + refusal + ")");
                return enc.Response(op, Encoder.Scalar("return", "boolean", "false"));
            }

            string line = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)
                        + "\tuser=" + Escape(CompetitionData.A(user, "login"))
                        + "\t" + string.Join("\t", values.Select(kv => kv.Key + "=" + Escape(kv.Value)));
            File.AppendAllText(_resultsPath, line + "\n", new UTF8Encoding(false));
            Log(op, argText, "true (recorded)");
            return enc.Response(op, Encoder.Scalar("return", "boolean", "true"));
        }

        /// <summary>Keeps one result on one line: backslash, tab and line breaks are escaped; null is written as \0.</summary>
        static string Escape(string s)
        {
            if (s == null) return "\\0";
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        static void Log(string op, string args, string outcome)
        {
            Console.WriteLine("{0:HH:mm:ss} {1}({2}) -> {3}", DateTime.Now, op, args, outcome);
        }
    }

    /// <summary>The parameters of an rpc call, read by unqualified local name; href="#id" multi-refs are followed.</summary>
    internal sealed class Args
    {
        readonly XElement _call, _body;
        public Args(XElement call, XElement body) { _call = call; _body = body; }

        XElement Find(string name)
        {
            XElement e = _call.Elements().FirstOrDefault(x => x.Name.LocalName == name);
            if (e == null) throw new SoapFault("Client", "Missing parameter '" + name + "' in " + _call.Name.LocalName);
            XAttribute href = e.Attribute("href");
            if (href != null && href.Value.StartsWith("#", StringComparison.Ordinal))
            {
                string id = href.Value.Substring(1);
                e = _body.Elements().FirstOrDefault(x => (string)x.Attribute("id") == id);
                if (e == null) throw new SoapFault("Client", "Unresolved reference " + href.Value + " for '" + name + "'");
            }
            return e;
        }

        public string Str(string name)
        {
            XElement e = Find(name);
            XAttribute nil = e.Attribute(Wire.Xsi + "nil");
            return nil != null && (nil.Value == "true" || nil.Value == "1") ? null : e.Value;
        }

        public int Int(string name)
        {
            string v = Str(name);
            try { return XmlConvert.ToInt32((v ?? "").Trim()); }
            catch (FormatException) { throw new SoapFault("Client", "Parameter '" + name + "' is not an xsd:int: " + v); }
            catch (OverflowException) { throw new SoapFault("Client", "Parameter '" + name + "' is not an xsd:int: " + v); }
        }

        public bool Bool(string name)
        {
            string v = Str(name);
            try { return XmlConvert.ToBoolean((v ?? "").Trim()); }
            catch (FormatException) { throw new SoapFault("Client", "Parameter '" + name + "' is not an xsd:boolean: " + v); }
        }
    }

    internal static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port)
                || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: mono CompetitionServer.exe <port> [dataFile]");
                return 2;
            }
            string dataPath = args.Length == 2 ? args[1] : DefaultDataFile();
            if (!File.Exists(dataPath))
            {
                Console.Error.WriteLine("data file not found: " + dataPath);
                return 2;
            }
            Server server;
            try { server = new Server(dataPath); }
            catch (Exception ex) when (ex is InvalidDataException || ex is XmlException || ex is IOException)
            {
                Console.Error.WriteLine("cannot use data file " + dataPath + ": " + ex.Message);
                return 1;
            }
            server.Run(port);
            return 0;
        }

        static string DefaultDataFile()
        {
            const string name = "CompetitionData.xml";
            if (File.Exists(name)) return Path.GetFullPath(name);
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }
    }
}
