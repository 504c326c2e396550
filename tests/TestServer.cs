using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// The game server stand-in (stubs/GameServer) inside the test run, on a free loopback port.
/// TestServer.BaseUrl is the address of one server shared by the run; a test that needs settings of its
/// own (ban, version, online ...) or a fresh store starts one: using (var server = new TestServer("--ban", id)).
/// Point the game at it with gameManager.webTest = url (GameManager.Start copies it into webAddress) or
/// GameManager.webAddress = url for scripts that read the address without GameManager.Start.
/// </summary>
public sealed class TestServer : IDisposable
{
    static readonly Lazy<TestServer> shared = new Lazy<TestServer>(() => new TestServer());
    static readonly HttpClient client = new HttpClient();

    public static TestServer Shared => shared.Value;
    public static string BaseUrl => Shared.Url;

    public readonly WebApplication App;
    /// <summary>"http://127.0.0.1:PORT/api/"</summary>
    public readonly string Url;

    /// <param name="settings">the stand-in's command-line settings, e.g. "--version", "0.9", "--unavailable"</param>
    public TestServer(params string[] settings)
    {
        App = GameServerApp.Start(new[] { "--port", "0" }.Concat(settings).ToArray());
        Url = GameServerApp.BaseUrl(App);
    }

    /// <summary>What the stand-in holds (records, timers, logs, purchase stages); lock it while reading.</summary>
    public ServerState State => App.Services.GetRequiredService<ServerState>();

    /// <summary>GET Url + path: the answer's text, or null when the answer is not a success.</summary>
    public string Get(string path)
    {
        return Text(client.Send(new HttpRequestMessage(HttpMethod.Get, Url + path)));
    }

    /// <summary>POST Url + path with a JSON body, as the game's uploads send it.</summary>
    public string Post(string path, string json)
    {
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Url + path);
        request.Content = new StringContent(json, Encoding.UTF8, "application/json");
        return Text(client.Send(request));
    }

    static string Text(HttpResponseMessage response)
    {
        return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
    }

    public void Dispose()
    {
        App.StopAsync().GetAwaiter().GetResult();
        App.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }
}
