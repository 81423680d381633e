// A stand-in for the game's online server (not the real one): boards are kept in memory,
// keyed by their Name, and the server is bound to loopback with --urls, e.g.
// dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Server
{
    /// <summary>
    /// In-memory game server: local login, board upload, attack and defend routes.
    /// Every app built by <see cref="Create"/> has its own tokens and boards.
    /// </summary>
    public static class GameServer
    {
        /// <summary>
        /// Builds the app with all routes mapped, without starting it.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNameCaseInsensitive = false);
            var app = builder.Build();

            var tokens = new ConcurrentDictionary<string, bool>();
            var boards = new Dictionary<string, JsonObject>();
            var gate = new object();

            // Every route except the login needs a token this server issued.
            app.Use(async (context, next) =>
            {
                string header = context.Request.Headers.Authorization.ToString();
                bool open = context.Request.Path.Equals("/auth/local", StringComparison.OrdinalIgnoreCase);
                if (!open && !(header.StartsWith("Bearer ") && tokens.ContainsKey(header.Substring(7).Trim())))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
                await next(context);
            });

            app.MapPost("/auth/local", (JsonObject body) =>
            {
                if (string.IsNullOrEmpty(GetString(body?["identifier"])) || string.IsNullOrEmpty(GetString(body?["password"])))
                {
                    return Results.BadRequest();
                }
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = true;
                return Results.Json(new JsonObject { ["jwt"] = token });
            });

            app.MapPut("/boards", (JsonObject board) =>
            {
                string name = GetString(board?["Name"]);
                if (string.IsNullOrEmpty(name))
                {
                    return Results.BadRequest();
                }
                lock (gate)
                {
                    if (boards.TryGetValue(name, out JsonObject old))
                    {
                        board["Wins"] = GetInt(old["Wins"]);
                        board["Fails"] = GetInt(old["Fails"]);
                    }
                    boards[name] = board;
                    return Results.Text(board.ToJsonString(), "application/json");
                }
            });

            app.MapGet("/boards/attack", (string author = null) =>
            {
                lock (gate)
                {
                    var candidates = boards.Values
                        .Where(b => b["Defending"] is JsonValue d && d.TryGetValue(out bool defending) && defending && GetString(b["Author"]) != author)
                        .ToList();
                    return candidates.Count == 0
                        ? Results.NotFound()
                        : Results.Text(candidates[Random.Shared.Next(candidates.Count)].ToJsonString(), "application/json");
                }
            });

            app.MapPost("/boards/attack/conclusion", (JsonObject body) =>
            {
                string conclusion = GetString(body?["conclusion"]);
                string field = conclusion == "win" ? "Wins" : conclusion == "miss" ? "Fails" : null;
                if (field == null)
                {
                    return Results.BadRequest();
                }
                lock (gate)
                {
                    string name = GetString(body["guid"]);
                    if (name == null || !boards.TryGetValue(name, out JsonObject board))
                    {
                        return Results.NotFound();
                    }
                    board[field] = GetInt(board[field]) + 1;
                    return Results.Ok();
                }
            });

            app.MapPost("/boards/defend", (JsonObject body) =>
            {
                var result = new JsonArray();
                lock (gate)
                {
                    foreach (JsonNode entry in body?["guids"] as JsonArray ?? new JsonArray())
                    {
                        if (GetString(entry) is string name && boards.TryGetValue(name, out JsonObject board))
                        {
                            result.Add(new JsonObject { ["Name"] = name, ["Wins"] = GetInt(board["Wins"]), ["Fails"] = GetInt(board["Fails"]) });
                        }
                    }
                }
                return Results.Json(result);
            });

            return app;
        }

        /// <summary>
        /// Runs the server until it is stopped; pass --urls to choose the address.
        /// </summary>
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        private static string GetString(JsonNode node) => node is JsonValue value && value.TryGetValue(out string text) ? text : null;

        private static int GetInt(JsonNode node) => node is JsonValue value && value.TryGetValue(out int number) ? number : 0;
    }
}
