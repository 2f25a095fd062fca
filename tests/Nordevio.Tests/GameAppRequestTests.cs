using ApiModels;
using Xunit;

namespace Nordevio.Tests;

public class GameAppRequestTests
{
    [Fact]
    public async Task Requested_process_names_are_suggested_again_with_how_often_they_were_asked_for()
    {
        await GameAppRequestStore.EnqueueManyAsync(["Valorant.exe", "RiotClientServices"]);
        await GameAppRequestStore.EnqueueManyAsync([" VALORANT "]);

        var suggestion = Assert.Single(ProcessNameCatalogStore.GetSuggestions("valo"));
        Assert.Equal(("Valorant.exe", 2), suggestion);
        Assert.Equal("game", GameAppRequestStore.NormalizeName(" Game.EXE "));
        Assert.Empty(ProcessNameCatalogStore.GetSuggestions("steam"));
    }

    [Fact]
    public void Requests_are_refused_only_while_the_clients_own_files_wait_to_be_deleted_at_restart()
    {
        var folder = @"C:\Program Files\Nordevio\";
        string[] deletion = [@"\??\C:\Program Files\Nordevio\Nordevio.exe", ""];
        string[] replacement = [@"\??\C:\Program Files\Nordevio\Nordevio.exe", @"!\??\C:\Program Files\Nordevio\Nordevio.new"];
        string[] otherDeletion = [@"\??\C:\Temp\setup.tmp", ""];

        Assert.True(PendingUninstallGuard.IsPending(deletion, folder, emptyOk: false));
        Assert.False(PendingUninstallGuard.IsPending(deletion, folder, emptyOk: true));
        Assert.False(PendingUninstallGuard.IsPending(replacement, folder, emptyOk: false));
        Assert.False(PendingUninstallGuard.IsPending(otherDeletion, folder, emptyOk: false));
    }
}
