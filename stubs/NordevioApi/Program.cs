// Stand-in for the Nordevio API server: starts the in-memory API (README: "Stand-ins").
NordevioApi.ApiServer.Create(args).Run();
