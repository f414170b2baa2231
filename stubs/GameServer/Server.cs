// Stand-in for the casino's game server: listener, accounts, sessions and the /remote/*.php endpoints.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace GameServer
{
    /// <summary>
    /// A player account from accounts.txt; balances live in memory only.
    /// </summary>
    public class Account
    {
        public string Username;
        public string Password;
        public string PlayerId;
        public decimal Balance;
        public decimal Credit;
        // An optional fifth column "key=value" (the value may hold spaces): that key of every gameAuth
        // reply for this account, to try the lobby's refusals (die=1, error=..., gameid=...), a kick
        // with the rest of the reply valid (kick=1) or a kick field sent empty (kick=).
        public string[] GameAuth;

        /// <summary>
        /// Takes a stake from the credit first and the rest from the balance, as the clients preview it.
        /// </summary>
        public void Stake(decimal amount)
        {
            decimal fromCredit = Math.Min(Credit, amount);
            Credit -= fromCredit;
            Balance -= amount - fromCredit;
        }

        /// <summary>Whether the balance and the credit together cover the stake.</summary>
        public bool CanStake(decimal amount)
        {
            return amount <= Balance + Credit;
        }
    }

    public class Server
    {
        public const string Currency = "USD";

        private HttpListener listener;
        private Thread thread;
        private Random random;
        private Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        private Tables tables;
        private Slots slots;

        /// <summary>
        /// Starts listening on 127.0.0.1:port and serves requests on a background thread.
        /// </summary>
        public static Server Start(int port, int seed)
        {
            Server server = new Server();
            server.random = new Random(seed);
            string dir = Path.GetDirectoryName(typeof(Server).Assembly.Location);
            server.LoadAccounts(Path.Combine(dir, "accounts.txt"));
            server.tables = new Tables(server.random);
            server.slots = new Slots(server.random, Path.Combine(dir, "paylines.txt"));
            server.listener = new HttpListener();
            server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.listener.Start();
            server.thread = new Thread(server.Run);
            server.thread.IsBackground = true;
            server.thread.Start();
            return server;
        }

        public void Stop()
        {
            listener.Stop();
            listener.Close();
            thread.Join();
        }

        public static string Money(decimal v)
        {
            return v.ToString("0.00", CultureInfo.InvariantCulture);
        }

        void LoadAccounts(string path)
        {
            int id = 1001;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] p = line.Split(' ', 5, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length < 4)
                {
                    continue;
                }
                Account a = new Account();
                a.Username = p[0];
                a.Password = p[1];
                a.Balance = decimal.Parse(p[2], CultureInfo.InvariantCulture);
                a.Credit = decimal.Parse(p[3], CultureInfo.InvariantCulture);
                a.GameAuth = p.Length > 4 ? p[4].Split('=', 2) : null;
                a.PlayerId = id.ToString();
                id++;
                accounts[a.Username] = a;
            }
        }

        void Run()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                NameValueCollection form = HttpUtility.ParseQueryString(body);
                string reply = Handle(context.Request.Url.AbsolutePath, form);
                context.Response.StatusCode = reply == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                if (reply != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            }
        }

        string Handle(string path, NameValueCollection form)
        {
            switch (path)
            {
                case "/remote/login.php":
                    return Wrap("auth", Login(form));
                case "/remote/gameAuth.php":
                    return Wrap("gameAuth", GameAuth(form));
                case "/remote/gameLoginOut.php":
                    return Wrap("auth", LoginOut(form));
                case "/remote/SlotArcade.php":
                    return Wrap("slotArcadeResult", SlotArcade(form));
            }
            return null;
        }

        static string Wrap(string key, Dictionary<string, string> inner)
        {
            Dictionary<string, object> outer = new Dictionary<string, object>();
            outer[key] = inner;
            return JsonConvert.SerializeObject(outer);
        }

        Account Session(NameValueCollection form)
        {
            string ssid = form["ssid"];
            if (ssid != null && sessions.ContainsKey(ssid))
            {
                return sessions[ssid];
            }
            return null;
        }

        /// <summary>
        /// A new session; the reply is the logout reply's account fields with the session id added.
        /// </summary>
        Dictionary<string, string> Login(NameValueCollection form)
        {
            string username = form["username"] ?? "";
            if (!accounts.ContainsKey(username) || accounts[username].Password != (form["password"] ?? ""))
            {
                Dictionary<string, string> refusal = new Dictionary<string, string>();
                refusal["kick"] = "0";
                refusal["kickMsg"] = "";
                refusal["die"] = "0";
                refusal["error"] = "Wrong username or password";
                return refusal;
            }
            string ssid = Guid.NewGuid().ToString("N");
            sessions[ssid] = accounts[username];
            Dictionary<string, string> r = LoginOut(new NameValueCollection { { "ssid", ssid } });
            r["ssid"] = ssid;
            return r;
        }

        Dictionary<string, string> GameAuth(NameValueCollection form)
        {
            Account a = Session(form);
            Dictionary<string, string> r = new Dictionary<string, string>();
            r["kick"] = a == null ? "1" : "0";
            r["kickMsg"] = a == null ? "Session expired, please log in again." : "";
            r["die"] = "0";
            // A kicked session is refused the game too, so the lobby goes back to the login scene only.
            r["error"] = r["kickMsg"];
            r["gameid"] = form["gameid"] ?? "0";
            r["balance"] = Money(a == null ? 0 : a.Balance);
            r["credit"] = Money(a == null ? 0 : a.Credit);
            if (a != null && a.GameAuth != null)
            {
                r[a.GameAuth[0]] = a.GameAuth[1];
            }
            return r;
        }

        Dictionary<string, string> LoginOut(NameValueCollection form)
        {
            Account a = Session(form);
            if (a == null)
            {
                return Kick();
            }
            Dictionary<string, string> r = new Dictionary<string, string>();
            r["kick"] = "0";
            r["kickMsg"] = "";
            r["die"] = "0";
            r["error"] = null;
            r["playerid"] = a.PlayerId;
            r["ucurrency"] = Currency;
            r["username"] = a.Username;
            r["playernewbalance"] = Money(a.Balance);
            r["playernewcredit"] = Money(a.Credit);
            return r;
        }

        /// <summary>
        /// The kick reply: every key some client reads by indexer before the kick check is present.
        /// </summary>
        static Dictionary<string, string> Kick()
        {
            Dictionary<string, string> r = new Dictionary<string, string>();
            r["die"] = "0";
            r["kick"] = "1";
            r["kickMsg"] = "Session expired, please log in again.";
            r["error"] = null;
            return r;
        }

        Dictionary<string, string> SlotArcade(NameValueCollection form)
        {
            Account a = Session(form);
            if (a == null)
            {
                return Kick();
            }
            Dictionary<string, string> r;
            if (form["slotid"] != null)
            {
                r = slots.Spin(form, a, form["ssid"]);
            }
            else
            {
                r = tables.Play(form, a);
            }
            return r;
        }
    }
}
