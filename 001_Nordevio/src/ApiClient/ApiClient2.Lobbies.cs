/*
 * Wraps the API's lobby calls as methods on the partial ApiClient2 class. SearchLobbies and
 * GetLobbyDetails build their own GET request, with an optional authorization value, send it
 * through httpClient and decode it with ReadApiResponse. The other methods pass an access token, a
 * path from the string table and a body dictionary to SendRequest, then return the Lobby from the
 * LobbyResponse. Each public method returns the Task of a local async function.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using ApiModels;
using App.Models;

namespace ApiClient;

public sealed partial class ApiClient2
{
	public Task<List<LobbySummary>> SearchLobbies(string? searchTerm = null, string? authorization = null, CancellationToken cancellationToken = default)
	{
		return Run(searchTerm);
		// A null, empty or whitespace-only term selects the plain listing path. Any other term is
		// trimmed, escaped and appended to a second path, so "  red team " is sent as
		// "red%20team".
		async Task<List<LobbySummary>> Run(string? term)
		{
			using HttpRequestMessage httpRequestMessage = BuildRequest(HttpMethod.Get, (!string.IsNullOrWhiteSpace(term)) ? (Resources.StringTable.BlE() + Uri.EscapeDataString(term.Trim())) : Resources.StringTable.Ble(), authorization);
			using HttpResponseMessage response = await httpClient.SendAsync(httpRequestMessage, cancellationToken);
			LobbyList lobbyList = await ReadApiResponse<LobbyList>(response, cancellationToken);
			// Only the Lobbies list is returned; the rest of the decoded LobbyList is dropped.
			return lobbyList.Lobbies;
		}
	}

	public Task<LobbyDetails> FindLobby(string accessToken, string lobbyId, CancellationToken cancellationToken)
	{
		return Run();
		async Task<LobbyDetails> Run()
		{
			// The lobby id goes in the body under a string-table key. CreateLobby and UpdateLobby
			// use that same key with different paths.
			LobbyResponse lobbyResponse = await SendRequest<LobbyResponse>(accessToken, Resources.StringTable.BlF(), new Dictionary<string, object> { 
			{
				Resources.StringTable.Blf(),
				lobbyId
			} }, cancellationToken);
			return lobbyResponse.Lobby;
		}
	}

	public Task<LobbyDetails> CreateLobby(string accessToken, string lobbyId, CancellationToken cancellationToken)
	{
		return Run();
		async Task<LobbyDetails> Run()
		{
			LobbyResponse lobbyResponse = await SendRequest<LobbyResponse>(accessToken, Resources.StringTable.BlG(), new Dictionary<string, object> { 
			{
				Resources.StringTable.Blf(),
				lobbyId
			} }, cancellationToken);
			return lobbyResponse.Lobby;
		}
	}

	public Task<LobbyDetails> UpdateLobby(string accessToken, string lobbyId, CancellationToken cancellationToken)
	{
		return Run();
		async Task<LobbyDetails> Run()
		{
			LobbyResponse lobbyResponse = await SendRequest<LobbyResponse>(accessToken, Resources.StringTable.Blg(), new Dictionary<string, object> { 
			{
				Resources.StringTable.Blf(),
				lobbyId
			} }, cancellationToken);
			return lobbyResponse.Lobby;
		}
	}

	public Task<LobbyDetails> GetCurrentLobby(string accessToken, CancellationToken cancellationToken)
	{
		return Run();
		async Task<LobbyDetails> Run()
		{
			// An empty dictionary is passed here because this call needs no parameters, only the
			// token.
			LobbyResponse lobbyResponse = await SendRequest<LobbyResponse>(accessToken, Resources.StringTable.BlH(), new Dictionary<string, object>(), cancellationToken);
			return lobbyResponse.Lobby;
		}
	}

	public Task<LobbyDetails> SetLobbyVisibility(string accessToken, bool isPublic, CancellationToken cancellationToken)
	{
		return Run();
		async Task<LobbyDetails> Run()
		{
			// The flag is sent as a boolean value under its own key, not as text.
			LobbyResponse lobbyResponse = await SendRequest<LobbyResponse>(accessToken, Resources.StringTable.Blh(), new Dictionary<string, object> { [Resources.StringTable.aSs()] = isPublic }, cancellationToken);
			return lobbyResponse.Lobby;
		}
	}

	public Task<LookupResult> GetLobbyDetails(string? identifier = null, string? authorization = null, CancellationToken cancellationToken = default(CancellationToken))
	{
		return Run();
		// A null identifier becomes an escaped empty string, so the request goes to the bare
		// prefix path with nothing appended.
		async Task<LookupResult> Run()
		{
			using HttpRequestMessage request = BuildRequest(HttpMethod.Get, Resources.StringTable.BlI() + Uri.EscapeDataString(identifier ?? string.Empty), authorization);
			using HttpResponseMessage response = await httpClient.SendAsync(request, cancellationToken);
			return await ReadApiResponse<LookupResult>(response, cancellationToken);
		}
	}
}
