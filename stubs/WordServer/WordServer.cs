// Replacement for the game's PHP web server (kelime.php, kelimemulti.php, hintFetch.php, app.php
// and the avatar image): answers by path, whatever the host, from the word list it ships.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public class Word
{
    public int Id;
    public string Lang;
    public int CategoryId;
    public string Category;
    public string Text;
    public string Hint;
}

public static class WordServer
{
    static readonly Random random = new Random();

    public static List<Word> Load()
    {
        return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "words.txt"))
            .Where(x => x.Length > 0 && !x.StartsWith("#"))
            .Select(x => x.Split('|'))
            .Select(f => new Word { Id = int.Parse(f[0]), Lang = f[1], CategoryId = int.Parse(f[2]), Category = f[3], Text = f[4], Hint = f[5] == "-" ? null : f[5] })
            .ToList();
    }

    static List<Word> Pick(IEnumerable<Word> words, int count)
    {
        return words.OrderBy(x => random.Next()).Take(count).ToList();
    }

    public static WebApplication Create(string url)
    {
        var words = Load();
        var app = WebApplication.CreateSlimBuilder().Build();
        app.Urls.Add(url);

        // The first generation plays only words without spaces: its keyboard has no space key.
        Func<HttpRequest, List<Word>> byLang = r => words.Where(x => x.Lang == (r.Form["lang"] == "tr" ? "tr" : "en") && !x.Text.Contains(' ')).ToList();

        app.MapPost("/kelimeapp/kelime.php", (HttpRequest r) =>
        {
            var w = Pick(byLang(r), 1)[0];
            return Results.Json(new { kelime = w.Text, hint = w.Hint });
        });

        app.MapPost("/kelimeapp/kelimemulti.php", (HttpRequest r) =>
        {
            if (r.Form["alici"] == "1")
            {
                int count;
                int.TryParse(r.Form["sayi"], out count);
                return Results.Json(Pick(byLang(r), count).Select(x => new { id = x.Id, word = x.Text }));
            }
            var w = words.FirstOrDefault(x => x.Id.ToString() == r.Form["id"]);
            return Results.Json(new { kelime = w == null ? "#ERROR#" : w.Text });
        });

        app.MapPost("/kelimeapp/hintFetch.php", (HttpRequest r) =>
        {
            var w = r.Query["single"] == "1" ? words.FirstOrDefault(x => x.Text == r.Form["kelime"])
                : words.FirstOrDefault(x => x.Id.ToString() == r.Form["id"]);
            return Results.Json(new { hint = w == null ? "ERROR" : w.Hint });
        });

        var english = words.Where(x => x.Lang == "en").ToList();
        app.MapPost("/hangman/app.php", (HttpRequest r) =>
        {
            switch ((string)r.Form["request"])
            {
                case "fetchCategories":
                    return Results.Json(english.GroupBy(x => x.CategoryId).OrderBy(x => x.Key).Select(x => new { category = x.First().Category }));
                case "fetchRandom":
                case "fetchWithCat":
                    var pool = english.Where(x => r.Form["request"] == "fetchRandom" || x.CategoryId.ToString() == r.Form["cid"]);
                    var w = Pick(pool, 1).FirstOrDefault();
                    return w == null ? Results.Json(new { error = "no such category" }) : Results.Json(new { word = w.Text, cat = w.Category });
                case "multi":
                    return Results.Json(new { word = Pick(english, 5).Select(x => new { cat = x.Category, word = x.Text }) });
            }
            return Results.BadRequest();
        });

        app.MapGet("/avatars/studio_avatar_30.jpg", () => Results.File(Path.Combine(AppContext.BaseDirectory, "placeholder.png"), "image/png"));
        return app;
    }

    public static void Main(string[] args)
    {
        Create(args.Length > 0 ? args[0] : "http://127.0.0.1:5080").Run();
    }
}
