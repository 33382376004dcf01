// Stand-in for the Brivodex manufacturability service, a server that can't be had here. It serves
// the endpoints the add-in's core calls on 127.0.0.1: it takes a part upload, answers the
// analysis as pending first and finished on later polls, computes the costs from the upload's
// size and batch size, offers copies of the upload as issue previews, design advice and
// optimization suggestions through two-part downloads, and lists analysis profiles. Every
// request needs a bearer token; the Cognito groups in it decide what is shown, so an unpaid user
// gets obfuscated costs and issues and no suggestions.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace BrivodexService
{
    public class BrivodexServiceStandIn : IDisposable
    {
        private const string OBFUSCATED_KEYWORD = "obfuscated";
        private static readonly string[] IssueNames = ["bend_angle_too_small", "minimum_flange_length_not_reached"];

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, Upload> _uploads = new ConcurrentDictionary<string, Upload>();
        private readonly string _baseUrl;

        public BrivodexServiceStandIn(int port)
        {
            _baseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(_baseUrl + "/");
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5089;
            using (new BrivodexServiceStandIn(port))
            {
                Console.WriteLine($"Brivodex service stand-in listening on http://127.0.0.1:{port}; press Enter to stop.");
                Console.ReadLine();
            }
        }

        public void Dispose() => _listener.Close();

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnContext, null);
            }
            catch (Exception e) when (e is ObjectDisposedException or HttpListenerException)
            {
                return;
            }

            using (var response = context.Response)
            {
                try
                {
                    Handle(context.Request, response);
                }
                catch (Exception e)
                {
                    response.StatusCode = 500;
                    Write(response, e.Message, "text/plain");
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var segments = request.Url.AbsolutePath.Trim('/').Split('/');

            // Direct file links are signed like pre-signed storage links and need no login.
            if (segments[0] == "files" && segments.Length == 3)
            {
                var upload = _uploads[segments[1]];
                response.StatusCode = request.QueryString["signature"] == upload.Signature ? 200 : 403;
                if (response.StatusCode == 200)
                {
                    response.OutputStream.Write(upload.Content, 0, upload.Content.Length);
                }
                return;
            }

            var user = ReadUser(request.Headers["Authorization"]);
            if (user == null)
            {
                response.StatusCode = 401;
                return;
            }

            var path = string.Join("/", segments);
            if (request.HttpMethod == "GET" && path == "v4/analysis-profile-info")
            {
                WriteJson(response, new
                {
                    user_id = user.Id,
                    profiles = new[]
                    {
                        new { profile_id = "standard", profile_name = "Standard" },
                        new { profile_id = "laser-only", profile_name = "Laser cutting only" }
                    }
                });
            }
            else if (request.HttpMethod == "POST" && path == "v3/analysis")
            {
                var upload = Upload.Read(request);
                _uploads[upload.Id] = upload;
                response.StatusCode = 201;
                response.RedirectLocation = $"{_baseUrl}/v3/analysis/{upload.Id}";
            }
            else if (request.HttpMethod == "GET" && segments.Length == 3 && segments[1] == "analysis")
            {
                WriteJson(response, Poll(_uploads[segments[2]], user));
            }
            else if (request.HttpMethod == "GET" && segments.Length == 5 && segments[3] == "files")
            {
                response.RedirectLocation = $"{_baseUrl}/files/{segments[2]}/{segments[4]}?signature={_uploads[segments[2]].Signature}";
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        private object Poll(Upload upload, User user)
        {
            var polls = upload.CountPoll();
            var analysis = new Dictionary<string, object>
            {
                ["id"] = upload.Id,
                ["state"] = polls == 1 ? "pending" : "finished",
                ["material"] = upload.Material,
                ["batch_size"] = upload.BatchSize,
                ["file_name"] = upload.FileName,
            };
            if (polls == 1)
            {
                return analysis;
            }

            // There is no optimization for laser cutting alone: once its analysis has been
            // delivered, polling for the optimization fails.
            if (polls > 2 && upload.ProfileId == "laser-only")
            {
                throw new InvalidOperationException("No optimization for laser cutting only");
            }

            var hasAnalysis = user.Has("analysis");
            var issues = IssueNames.Select((name, i) => new
            {
                name = hasAnalysis ? name : $"{OBFUSCATED_KEYWORD}_{i + 1}",
                preview_url = FileLink(upload, $"issue_{i + 1}.stl")
            }).ToList();
            var costs = Costs(upload, 1.0);
            analysis["result"] = new
            {
                type = "sheet_metal",
                issues,
                design_advice = new
                {
                    addressed_issues = hasAnalysis ? IssueNames : [],
                    file_url = FileLink(upload, "repaired.stp")
                },
                cost_calculation = user.Has("cost-calculation") ? costs : new Dictionary<string, object> { ["status"] = "obfuscated" },
                optimization_result = Optimization(upload, user, polls, (double)costs["total_costs"])
            };
            return analysis;
        }

        private object Optimization(Upload upload, User user, int polls, double originalCosts)
        {
            if (polls == 2)
            {
                return new { status = "pending" };
            }

            var factors = user.Has("optimization") ? new[] { 0.8, 0.9 } : [];
            return new
            {
                status = "success",
                original = new { cost_calculation = new { total_costs = originalCosts } },
                suggestions = factors.Select((factor, i) => new
                {
                    files = new { file_url = FileLink(upload, $"suggestion_{i + 1}.stp") },
                    cost_calculation = new { total_costs = originalCosts * factor },
                    cost_saving = $"{Math.Round(100 - factor * 100)}%",
                    title = $"Suggestion {i + 1}",
                    model_id = i + 1
                })
            };
        }

        /// <summary>
        /// One euro per kilobyte of the upload, split over the cost factors, plus a set-up cost that
        /// the batch shares; scale lowers every figure for a suggestion.
        /// </summary>
        private static Dictionary<string, object> Costs(Upload upload, double scale)
        {
            var processing = upload.Content.Length / 1024.0 * scale;
            var preparation = 40.0 / upload.BatchSize * scale;
            object Factor(double share, string extra = null, double extraValue = 0)
            {
                var factor = new Dictionary<string, object>
                {
                    ["total_costs"] = (processing + preparation) * share,
                    ["preparation_costs"] = preparation * share,
                    ["processing_costs"] = processing * share
                };
                if (extra != null)
                {
                    factor[extra] = extraValue;
                }
                return factor;
            }

            return new Dictionary<string, object>
            {
                ["status"] = "tracked",
                ["currency"] = "EUR",
                ["total_costs"] = processing + preparation,
                ["material"] = Factor(0.5, "price_per_metric_ton", 950),
                ["scrap"] = Factor(0.1),
                ["cutting"] = Factor(0.2, "feed_rate", 12.5),
                ["bending"] = Factor(0.15),
                ["welding"] = Factor(0.05, "feed_rate", 0.8)
            };
        }

        private string FileLink(Upload upload, string name) => $"{_baseUrl}/v3/analysis/{upload.Id}/files/{upload.Id}_{name}";

        private static User ReadUser(string authorization)
        {
            const string bearer = "Bearer ";
            if (authorization == null || !authorization.StartsWith(bearer))
            {
                return null;
            }

            var payload = authorization.Substring(bearer.Length).Split('.')[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            using (var json = JsonDocument.Parse(Convert.FromBase64String(payload)))
            {
                var groups = json.RootElement.TryGetProperty("cognito:groups", out var list)
                    ? list.EnumerateArray().Select(g => g.GetString()).ToList()
                    : new List<string>();
                return new User(json.RootElement.GetProperty("sub").GetString(), groups);
            }
        }

        private static void WriteJson(HttpListenerResponse response, object body) =>
            Write(response, JsonSerializer.Serialize(body), "application/json");

        private static void Write(HttpListenerResponse response, string body, string contentType)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            response.ContentType = contentType;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private class User(string id, List<string> groups)
        {
            public string Id { get; } = id;

            public bool Has(string group) => groups.Contains(group) || groups.Contains("enterprise") || groups.Contains("admin");
        }

        private class Upload
        {
            private int _polls;

            public string Id { get; } = Guid.NewGuid().ToString("N");
            public string Signature { get; } = Guid.NewGuid().ToString("N");
            public string Material { get; private set; }
            public int BatchSize { get; private set; }
            public string ProfileId { get; private set; }
            public string FileName { get; private set; }
            public byte[] Content { get; private set; }

            public int CountPoll() => System.Threading.Interlocked.Increment(ref _polls);

            /// <summary>
            /// Reads the multipart form: material, batch_size, profile_id and the file.
            /// </summary>
            public static Upload Read(HttpListenerRequest request)
            {
                var boundary = "--" + request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }

                // Latin-1 maps every byte to one char, so indices in the text are byte offsets.
                var text = Encoding.GetEncoding("ISO-8859-1").GetString(body);
                var upload = new Upload();
                foreach (var part in text.Split(new[] { boundary }, StringSplitOptions.None).Skip(1))
                {
                    var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (headerEnd < 0)
                    {
                        continue;
                    }

                    var headers = part.Substring(0, headerEnd);
                    var value = part.Substring(headerEnd + 4, part.Length - headerEnd - 6);
                    var name = Attribute(headers, "name");
                    switch (name)
                    {
                        case "material":
                            upload.Material = value;
                            break;
                        case "batch_size":
                            upload.BatchSize = int.Parse(value);
                            break;
                        case "profile_id":
                            upload.ProfileId = value;
                            break;
                        case "file":
                            upload.FileName = Attribute(headers, "filename");
                            upload.Content = Encoding.GetEncoding("ISO-8859-1").GetBytes(value);
                            break;
                    }
                }
                return upload;
            }

            private static string Attribute(string headers, string name)
            {
                var start = headers.IndexOf($" {name}=", StringComparison.Ordinal) + name.Length + 2;
                var end = headers.IndexOfAny(new[] { ';', '\r' }, start);
                return (end < 0 ? headers.Substring(start) : headers.Substring(start, end - start)).Trim('"');
            }
        }
    }
}
