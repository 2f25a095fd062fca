using System.Net.Http.Json;
using ApiModels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;

namespace Nordevio.Tests;

// The API stand-in (stubs/NordevioApi) started once in this process on 127.0.0.1 with a free port; ApiClient2 is pointed
// at it through NORDEVIO_API_URL, as README's runs do.
static class ApiStandIn
{
    const string AdminKey = "tests-admin-key";
    static readonly Lazy<Task<Uri>> Started = new(StartAsync);
    static readonly HttpClient Http = new();

    static async Task<Uri> StartAsync()
    {
        var app = NordevioApi.ApiServer.Create(["--urls=http://127.0.0.1:0", "--AdminKey=" + AdminKey, "--EdgeHost=edge.test"]);
        await app.StartAsync();
        var address = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
        Environment.SetEnvironmentVariable("NORDEVIO_API_URL", address.ToString());
        return address;
    }

    public static async Task<ApiClient.ApiClient2> ClientAsync()
    {
        await Started.Value;
        return new ApiClient.ApiClient2();
    }

    // Registration happens on the website (the window opens RegisterUrl); the stand-in serves that page's call.
    public static async Task<(string Username, string Password, AuthResponse Auth)> RegisterAsync(bool paid = false)
    {
        var baseAddress = await Started.Value;
        var username = "u" + Guid.NewGuid().ToString("N")[..10];
        var password = "pw-" + Guid.NewGuid().ToString("N")[..12];
        var response = await Http.PostAsJsonAsync(new Uri(baseAddress, "api/v1/auth/register"), new { username, email = username + "@mail.test", password });
        response.EnsureSuccessStatusCode();
        if (paid)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, new Uri(baseAddress, $"admin/users/{username}/paid"));
            request.Headers.Add("X-Admin-Key", AdminKey);
            (await Http.SendAsync(request)).EnsureSuccessStatusCode();
        }
        return (username, password, (await response.Content.ReadFromJsonAsync<AuthResponse>())!);
    }
}
