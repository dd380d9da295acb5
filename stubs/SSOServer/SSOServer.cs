// Stand-in for the SSO service and its CSM profile and avatar service, so that the client can
// run on this machine. It is no rebuild of a sign-in service: plain HTTP on HttpListener, state
// in memory, users read from a text file (e-mail;password;name and surname;phone;company), and
// only the calls that the client makes. Every answer is computed from the request and the state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalnerix.SSO.Server
{
    public class SSOServer
    {
        private const int UnknownRid = 1;
        private const int UnknownSession = 3;
        private const int UserNotFound = 12;
        private const int InvalidPassword = 13;
        private const int CSMUserNotFound = 3;
        private const int CSMSessionExpired = 15;
        private const int CSMInvalidFormat = 40;
        private const int MaxAvatarLength = 1024 * 1024;

        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _rootPath;
        private readonly List<User> _users = new List<User>();
        private readonly Dictionary<string, string> _ridLanguages = new Dictionary<string, string>();
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, Ticket> _tickets = new Dictionary<string, Ticket>();
        private readonly Dictionary<string, StoredAvatar> _avatars = new Dictionary<string, StoredAvatar>();

        public SSOServer(string prefix, string usersFile)
        {
            foreach (string line in File.ReadAllLines(usersFile))
            {
                string[] fields = line.Split(';');
                if (fields.Length == 5)
                {
                    _users.Add(new User(fields));
                }
            }

            _rootPath = new Uri(prefix).AbsolutePath;
            _listener.Prefixes.Add(prefix);
        }

        /// <summary>
        /// Usage: SSOServer.exe http://127.0.0.1:8080/ users.txt; serves until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            new SSOServer(args[0], args[1]).Start();
            Console.WriteLine("Serving {0}", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The language that the client sent with the given rid, or null for an unknown rid.
        /// </summary>
        public string LanguageOf(string rid)
        {
            string lang;
            return _ridLanguages.TryGetValue(rid, out lang) ? lang : null;
        }

        /// <summary>
        /// One request at a time, so the state needs no locks.
        /// </summary>
        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context = _listener.GetContext();
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.Substring(_rootPath.Length);
            byte[] body;
            using (MemoryStream stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }

            if (path.StartsWith("csm/"))
            {
                HandleCSM(request, response, path.Substring(4), body);
            }
            else if (path == "public/authenticate/pre-login-alt" || path == "public/authenticate/login-alt" || path == "public/authenticate/attach-rid/")
            {
                HandleJson(response, path, JObject.Parse(Encoding.UTF8.GetString(body)));
            }
            else
            {
                HandleForm(response, path, HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
            }
        }

        /// <summary>
        /// Form-encoded calls; the answer is always HTTP 200 with a code, a message and params.
        /// </summary>
        private void HandleForm(HttpListenerResponse response, string path, NameValueCollection form)
        {
            JObject parameters = new JObject();
            Session session = FindSession(form["tgt"]);
            if (path == "secured/get-rid")
            {
                string rid = NewId();
                _ridLanguages[rid] = form["lang"];
                parameters["rid"] = rid;
            }
            else if (path == "login")
            {
                User user = _users.FirstOrDefault(u => string.Equals(u.Email, form["e-mail"], StringComparison.OrdinalIgnoreCase));
                if (LanguageOf(form["rid"] ?? string.Empty) == null)
                {
                    WriteSSO(response, UnknownRid, "Unknown rid", parameters);
                    return;
                }
                if (user == null)
                {
                    WriteSSO(response, UserNotFound, "User not found", parameters);
                    return;
                }
                if (user.Password != form["password"])
                {
                    WriteSSO(response, InvalidPassword, "Invalid password", parameters);
                    return;
                }
                parameters["tgt"] = NewSession(user);
                parameters["alt"] = NewTicket(user, null);
                parameters["userhash"] = user.Hash;
            }
            else if (session == null)
            {
                WriteSSO(response, UnknownSession, "Unknown session", parameters);
                return;
            }
            else if (path == "logout")
            {
                _sessions.Remove(form["tgt"]);
            }
            else if (path == "public/authenticate/get-gtw")
            {
                string url = form["redirect_url"];
                parameters["redirect_url"] = url + (url.Contains("?") ? "&" : "?") + "ticket=" + NewId();
            }
            else if (path == "public/authenticate/fork-tgt")
            {
                parameters["alt"] = NewTicket(session.User, null);
            }
            else
            {
                response.StatusCode = 404;
                return;
            }
            WriteSSO(response, 0, "OK", parameters);
        }

        /// <summary>
        /// JSON calls; a failure is HTTP 401 with an error object.
        /// </summary>
        private void HandleJson(HttpListenerResponse response, string path, JObject request)
        {
            if (path == "public/authenticate/attach-rid/")
            {
                Session session = FindSession((string)request["tgt"]);
                if (session == null)
                {
                    WriteError(response, 401, UnknownSession, "Unknown session");
                    return;
                }
                session.Rids.Add((string)request["rid"]);
                WriteJson(response, 200, new JObject());
                return;
            }

            JObject data = (JObject)request["authenticateData"];
            Ticket ticket = FindTicket((string)data["alt"]);
            if (LanguageOf((string)data["rid"] ?? string.Empty) == null)
            {
                WriteError(response, 401, UnknownRid, "Unknown rid");
            }
            else if (path == "public/authenticate/pre-login-alt" && ticket != null)
            {
                WriteJson(response, 200, new JObject(new JProperty("alt", NewTicket(ticket.User, (string)data["alt"]))));
            }
            else if (path == "public/authenticate/login-alt" && ticket != null && ticket.Follows == (string)data["oldAlt"] && _tickets.Remove(ticket.Follows))
            {
                WriteJson(response, 200, new JObject(new JProperty("tgt", NewSession(ticket.User)), new JProperty("ssoHash", ticket.User.Hash)));
            }
            else
            {
                WriteError(response, 401, InvalidPassword, "Unknown or spent ticket");
            }
        }

        private void HandleCSM(HttpListenerRequest request, HttpListenerResponse response, string path, byte[] body)
        {
            if (path == "authenticate/rid")
            {
                WriteJson(response, 200, new JObject(new JProperty("rid", NewId())));
                return;
            }

            string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 3 && segments[0] == "avatar")
            {
                GetAvatar(request, response, segments[1]);
                return;
            }

            Session session = FindSession(request.QueryString["tgt"]);
            if (session == null || !session.Rids.Contains(request.QueryString["rid"]))
            {
                WriteError(response, 401, CSMSessionExpired, "Session expired");
                return;
            }

            User user = session.User;
            if (path == "profile/")
            {
                StoredAvatar avatar;
                long timestamp = _avatars.TryGetValue(user.Hash, out avatar) ? (long)(avatar.Time - new DateTime(1970, 1, 1)).TotalMilliseconds : 0;
                WriteJson(response, 200, new JObject(
                    new JProperty("userData", new JObject(new JProperty("nameAndLastname", user.Name), new JProperty("email", user.Email), new JProperty("phone", user.Phone))),
                    new JProperty("groupData", new JObject(new JProperty("companyName", user.Company))),
                    new JProperty("partnerData", new JObject()),
                    new JProperty("avatarUpdateTimestamp", timestamp)));
            }
            else if (path == "avatar/" && request.HttpMethod == "DELETE")
            {
                _avatars.Remove(user.Hash);
                WriteJson(response, 200, new JObject());
            }
            else if (path == "avatar/" && request.HttpMethod == "POST")
            {
                byte[] file = ReadFilePart(request.ContentType, body);
                if (file != null && file.Length > MaxAvatarLength)
                {
                    WriteError(response, 413, CSMInvalidFormat, "Avatar too big");
                    return;
                }
                if (file == null || !(IsPng(file) || (file.Length > 2 && file[0] == 0xFF && file[1] == 0xD8 && file[2] == 0xFF)))
                {
                    WriteError(response, 400, CSMInvalidFormat, "Invalid format");
                    return;
                }
                DateTime now = DateTime.UtcNow;
                _avatars[user.Hash] = new StoredAvatar { Data = file, Time = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc) };
                WriteJson(response, 200, new JObject());
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        /// <summary>
        /// The stored image as it is for every size; 204 when the user has none, 304 when it has
        /// not changed since If-Modified-Since.
        /// </summary>
        private void GetAvatar(HttpListenerRequest request, HttpListenerResponse response, string hash)
        {
            StoredAvatar avatar;
            string since = request.Headers["If-Modified-Since"];
            if (!_users.Any(u => u.Hash == hash))
            {
                WriteError(response, 404, CSMUserNotFound, "User not found");
            }
            else if (!_avatars.TryGetValue(hash, out avatar))
            {
                response.StatusCode = 204;
            }
            else if (since != null && DateTime.Parse(since, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) >= avatar.Time)
            {
                response.StatusCode = 304;
            }
            else
            {
                response.AddHeader("Last-Modified", avatar.Time.ToString("r"));
                WriteBytes(response, 200, IsPng(avatar.Data) ? "image/png" : "image/jpeg", avatar.Data);
            }
        }

        private static bool IsPng(byte[] data)
        {
            return data.Length > 3 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
        }

        /// <summary>
        /// The content of the multipart part named "file", or null when there is none.
        /// </summary>
        private static byte[] ReadFilePart(string contentType, byte[] body)
        {
            int boundaryAt = contentType == null ? -1 : contentType.IndexOf("boundary=");
            if (boundaryAt < 0)
            {
                return null;
            }

            string boundary = "--" + contentType.Substring(boundaryAt + 9).Trim('"');
            foreach (string part in Latin1.GetString(body).Split(new[] { boundary }, StringSplitOptions.None))
            {
                int headerEnd = part.IndexOf("\r\n\r\n");
                if (headerEnd >= 0 && part.Substring(0, headerEnd).Contains("name=\"file\""))
                {
                    return Latin1.GetBytes(part.Substring(headerEnd + 4, part.Length - headerEnd - 6));
                }
            }
            return null;
        }

        private Session FindSession(string tgt)
        {
            Session session;
            return tgt != null && _sessions.TryGetValue(tgt, out session) ? session : null;
        }

        private Ticket FindTicket(string alt)
        {
            Ticket ticket;
            return alt != null && _tickets.TryGetValue(alt, out ticket) ? ticket : null;
        }

        private string NewSession(User user)
        {
            string tgt = NewId();
            _sessions[tgt] = new Session { User = user };
            return tgt;
        }

        private string NewTicket(User user, string follows)
        {
            string alt = NewId();
            _tickets[alt] = new Ticket { User = user, Follows = follows };
            return alt;
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static void WriteSSO(HttpListenerResponse response, int code, string message, JObject parameters)
        {
            WriteJson(response, 200, new JObject(new JProperty("code", code), new JProperty("message", message), new JProperty("params", parameters)));
        }

        private static void WriteError(HttpListenerResponse response, int status, int code, string message)
        {
            WriteJson(response, status, new JObject(new JProperty("error", new JObject(new JProperty("code", code), new JProperty("message", message)))));
        }

        private static void WriteJson(HttpListenerResponse response, int status, JObject body)
        {
            WriteBytes(response, status, "application/json", Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
        }

        private static void WriteBytes(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        private class User
        {
            public User(string[] fields)
            {
                Email = fields[0];
                Password = fields[1];
                Name = fields[2];
                Phone = fields[3];
                Company = fields[4];
                using (SHA256 sha = SHA256.Create())
                {
                    Hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Email.ToLowerInvariant()))).Replace("-", string.Empty).ToLowerInvariant();
                }
            }

            public string Email { get; private set; }
            public string Password { get; private set; }
            public string Name { get; private set; }
            public string Phone { get; private set; }
            public string Company { get; private set; }
            public string Hash { get; private set; }
        }

        private class Session
        {
            public Session()
            {
                Rids = new HashSet<string>();
            }

            public User User { get; set; }
            public HashSet<string> Rids { get; private set; }
        }

        /// <summary>
        /// An auto-logon ticket; Follows names the ticket it was issued for by pre-login-alt.
        /// </summary>
        private class Ticket
        {
            public User User { get; set; }
            public string Follows { get; set; }
        }

        private class StoredAvatar
        {
            public byte[] Data { get; set; }
            public DateTime Time { get; set; }
        }
    }
}
