// Stand-in for the company's cloud portal, which can't be reached here. POST /Cloud/Login checks
// the form that the app posts (Username, Password, Locale) against users.txt ("user:password"
// lines) and redirects to the portal's Home on a match, else back to its Login page with an
// Error; anything else is 404. One printed line a request.
// Listens on 127.0.0.1:8080, or on what --urls names.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

var users = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "users.txt")).Where(line => line.Length > 0).ToHashSet();
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
app.Run(async context =>
{
    var request = context.Request;
    context.Response.StatusCode = 404;
    if (request.Method == "POST" && request.Path == "/Cloud/Login")
    {
        var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
        string user = form["Username"], password = form["Password"], locale = form["Locale"];
        context.Response.StatusCode = 302;
        context.Response.Headers.Location = users.Contains(user + ":" + password)
            ? $"http://{request.Host}/Cloud/Home?Username={Uri.EscapeDataString(user)}&Locale={Uri.EscapeDataString(locale ?? "")}"
            : $"http://{request.Host}/Cloud/Login?Error=WrongUsernameOrPassword";
    }
    Console.WriteLine($"{request.Method} {request.Host}{request.Path} -> {context.Response.StatusCode}");
});
app.Run(app.Configuration["urls"] ?? "http://127.0.0.1:8080");
