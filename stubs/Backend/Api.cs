// Part of the replacement for the app's backend: the HTTP API the app's services call, and the
// payment page, a billing stand-in that answers unpaid.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AgricultureApp.Backend
{
    public static class Api
    {
        static readonly JsonSerializerOptions json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true
        };

        const string ReturnAddress = "https://payments-return.example/";

        /// <summary>
        /// Bodies come as "text/json": they are read whatever the content type.
        /// </summary>
        static async Task<JsonObject> Body(HttpRequest request)
        {
            try
            {
                return JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()) as JsonObject ?? new JsonObject();
            }
            catch (JsonException)
            {
                return new JsonObject();
            }
        }

        static string Text(JsonObject body, string name) => body[name]?.GetValue<string>()?.Trim() ?? "";

        static int Number(JsonObject body, string name) => body[name]?.GetValue<int>() ?? 0;

        static IResult Ok(object value) => Results.Json(value, json);

        static IResult Failed(int status, string msg, string details) =>
            Results.Json(new { Msg = msg, Details = details }, json, statusCode: status);

        static IResult Unauthorized() => Failed(401, "Unauthorized", "The token is missing or not valid");

        static object Signed(Store store, Account account, string secret = null) =>
            new { Token = store.IssueToken(account), account.Name, account.Surname, account.Email, Secret = secret };

        static int Query(HttpRequest request, string name, int fallback) =>
            int.TryParse(request.Query[name], out var value) ? value : fallback;

        static IEnumerable<T> Page<T>(HttpRequest request, IEnumerable<T> all)
        {
            int page = Math.Max(1, Query(request, "page", 1)), size = Math.Max(1, Query(request, "pageSize", 20));
            return all.Skip((page - 1) * size).Take(size);
        }

        public static void Map(WebApplication app, Store store)
        {
            const string account = "/api/v1/agriaccount/", shop = "/api/v1/agriculture/";

            app.MapPost(account + "register", async (HttpRequest request) =>
            {
                var body = await Body(request);
                string name = Text(body, "name"), surname = Text(body, "surname"), email = Text(body, "email"), password = Text(body, "password");
                lock (store.Lock)
                {
                    if (name == "" || surname == "" || email == "" || password.Length < 6)
                        return Failed(400, "Registration failed", "Name, surname, e-mail and a password of six characters are required");
                    if (store.FindAccount(email) != null)
                        return Failed(409, "Registration failed", "An account with this e-mail already exists");
                    var created = new Account { Email = email, Password = password, Name = name, Surname = surname };
                    store.Accounts.Add(created);
                    return Ok(Signed(store, created));
                }
            });

            app.MapPost(account + "auth", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Lock)
                {
                    var found = store.FindAccount(Text(body, "email"));
                    if (found == null || !Store.PasswordMatches(found, Text(body, "password")))
                        return Failed(403, "Login failed", "The e-mail or password is not valid");
                    return Ok(Signed(store, found));
                }
            });

            app.MapPost(account + "socialauth", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Lock)
                {
                    var id = Text(body, "id");
                    var found = store.Accounts.FirstOrDefault(a => !string.IsNullOrEmpty(a.SocialId) && a.SocialId == id);
                    if (found == null || Text(body, "authtoken") == "")
                        return Failed(403, "Login failed", "No account is bound to this social account");
                    return Ok(Signed(store, found, store.NewSecret(found)));
                }
            });

            async Task<IResult> SetPassword(HttpRequest request)
            {
                var body = await Body(request);
                lock (store.Lock)
                {
                    var user = store.Authorize(request.Headers.Authorization);
                    if (user == null)
                        return Unauthorized();
                    var password = Text(body, "password");
                    if (password.Length < 6)
                        return Failed(400, "Password not changed", "The password needs six characters");
                    user.Password = password;
                    return Ok(new { Msg = "Password changed" });
                }
            }
            app.MapPut(account + "changepassword", SetPassword);
            app.MapPost(account + "updatepassword", SetPassword);

            app.MapPost(account + "resetpassword", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Lock)
                {
                    var found = store.FindAccount(Text(body, "email"));
                    if (found == null)
                        return Failed(404, "Reset failed", "No account has this e-mail");
                    store.ResetRequests.Add(found.Email);
                    return Ok(new { Msg = "Reset instructions sent", Details = found.Email });
                }
            });

            app.MapGet(shop + "listitems", (HttpRequest request) =>
            {
                int category = Query(request, "categoryID", -1);
                string term = request.Query["searchTerm"].ToString().Trim();
                lock (store.Lock)
                {
                    var found = store.Items.Where(i => (category == -1 || i.Categoryid == category)
                        && (term == "" || (i.Title ?? "").Contains(term, StringComparison.OrdinalIgnoreCase)
                            || (i.TitleMt ?? "").Contains(term, StringComparison.OrdinalIgnoreCase)));
                    return Ok(Page(request, found).ToList());
                }
            });

            app.MapPost(shop + "order", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Lock)
                {
                    var user = store.Authorize(request.Headers.Authorization);
                    if (user == null)
                        return Unauthorized();
                    var lines = (body["lstItems"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                        .Select(l => (Number(l, "itemID"), Number(l, "amount")));
                    var order = store.PlaceOrder(user, lines);
                    if (order == null)
                        return Failed(400, "Order failed", "An item is unknown, not available or short of stock");
                    return Ok(new { order.Id });
                }
            });

            // Both calls name one of the user's unpaid orders in a PayOrderTO.
            async Task<IResult> WithUnpaidOrder(HttpRequest request, Func<Order, JsonObject, IResult> then)
            {
                var body = await Body(request);
                lock (store.Lock)
                {
                    var user = store.Authorize(request.Headers.Authorization);
                    if (user == null)
                        return Unauthorized();
                    var order = store.UnpaidOrder(user, Number(body, "orderID"));
                    if (order == null)
                        return Failed(404, "Order not found", "No unpaid order has this number");
                    return then(order, body);
                }
            }

            app.MapPost(shop + "deleteorder", (HttpRequest request) => WithUnpaidOrder(request, (order, body) =>
            {
                store.DeleteOrder(order);
                return Ok(new { url = (string)null, failedItems = new List<OrderLine>() });
            }));

            app.MapPost(shop + "payorder", (HttpRequest request) => WithUnpaidOrder(request, (order, body) =>
            {
                var failed = store.FailedLines(order);
                if (failed.Count > 0)
                    return Results.Json(new { url = (string)null, failedItems = failed }, json, statusCode: 409);
                var payment = store.StartPayment(order);
                var url = request.Scheme + "://" + request.Host + "/payment/" + payment.Reference + "?lang=" + Text(body, "lang");
                return Ok(new { url, failedItems = new List<OrderLine>() });
            }));

            app.MapGet(shop + "paymentstatus/{reference}", (HttpRequest request, string reference) =>
            {
                lock (store.Lock)
                {
                    if (store.Authorize(request.Headers.Authorization) == null)
                        return Unauthorized();
                    var payment = store.FindPayment(reference);
                    if (payment == null)
                        return Failed(404, "Payment not found", "No payment has this reference");
                    return Ok(new { status = payment.Status, payment = payment.Paid });
                }
            });

            IResult Orders(HttpRequest request, bool paid)
            {
                lock (store.Lock)
                {
                    var user = store.Authorize(request.Headers.Authorization);
                    if (user == null)
                        return Unauthorized();
                    var orders = store.Orders.Where(o => o.Email == user.Email && (o.paidDate != null) == paid).OrderByDescending(o => o.Id);
                    return Ok(Page(request, orders).ToList());
                }
            }
            app.MapGet(shop + "unpaidorders", (HttpRequest request) => Orders(request, false));
            app.MapGet(shop + "paidorders", (HttpRequest request) => Orders(request, true));

            app.MapGet("/api/v1/weather", () =>
            {
                lock (store.Lock)
                {
                    return Ok(new { forcast = store.FiveDays(DateTime.Today), date = DateTime.Today });
                }
            });

            // The billing stand-in: no payment is taken here, so the reference is declined unless a
            // test let the bank accept it, and the browser is sent back to the app's return address.
            app.MapGet("/payment/{reference}", (string reference) =>
            {
                lock (store.Lock)
                {
                    var payment = store.FindPayment(reference);
                    if (payment == null)
                        return Results.NotFound();
                    store.Settle(payment);
                    return Results.Redirect(ReturnAddress + "?ProviderRef=" + Uri.EscapeDataString(reference));
                }
            });
        }
    }
}
