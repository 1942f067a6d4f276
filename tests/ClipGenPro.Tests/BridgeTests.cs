/*
 * Runs the bridge on a free loopback port and checks the page and Url. It then uploads bytes under
 * a name with a parent-folder path and expects only the file name to land in the folder. Last, it
 * expects connections to fail after Stop.
 */
using System.Net;
using System.Net.Sockets;
using ClipGenPro.Core;

namespace ClipGenPro.Tests;

public class BridgeTests
{
    [Fact]
    public async Task Bridge_ServesThePage_SavesAnUploadUnderItsFileName_AndStopClosesThePort()
    {
        var token = TestContext.Current.CancellationToken;
        // Binding port 0 lets the system pick a free port, which is released at once for the
        // bridge to take.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var folder = TestMedia.TempFolder();
        var server = new LocalBridgeServer();
        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };

        server.Start(folder, port);
        Assert.EndsWith($":{port}/", server.Url);
        Assert.Contains("type=\"file\"", await http.GetStringAsync("/", token));

        var bytes = new byte[] { 0, 1, 2, 254, 255 };
        // ../fora/vídeo 1.mp4 must be saved as vídeo 1.mp4 in the folder itself.
        var answer = await http.PostAsync("/upload?name=" + Uri.EscapeDataString("../fora/vídeo 1.mp4"), new ByteArrayContent(bytes), token);
        Assert.True(answer.IsSuccessStatusCode);
        Assert.Equal(bytes, await File.ReadAllBytesAsync(Path.Combine(folder, "vídeo 1.mp4"), token));

        server.Stop();
        Assert.False(server.IsRunning);
        await Assert.ThrowsAsync<HttpRequestException>(() => http.GetStringAsync("/", token));
    }
}
