/*
 * Fetches IP info for the stored activity details via the API client, or returns null without
 * calling it when they are blank.
 */
using System.Threading;
using System.Threading.Tasks;
using ApiModels;

namespace Nordevio.Client;

public partial class MainWindow
{
    private async Task<IpInfo?> RunAnalysisAsync(CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(this.activityDetails))
            return null;

        return await this.ApiClient.GetIpInfoAsync(this.activityDetails, cancellationToken);
    }
}
