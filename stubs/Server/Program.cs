// Stand-in servers, started before the game: see StubServer.cs. Default address http://127.0.0.1:5080,
// another with --urls.
StubServer.Build(args).Run();
