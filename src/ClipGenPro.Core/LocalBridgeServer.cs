/*
 * Runs an HttpListener on a given port that answers requests with an upload page, and saves the
 * body of a POST into a folder under the file name sent in the query string. Start opens the
 * listener and launches an accept loop in the background. Each request is handled on the thread
 * pool. Stop closes the listener, which ends the loop.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace ClipGenPro.Core;

/// <summary>
/// A small HTTP server on this PC: a phone on the same network opens its page, picks a video and
/// uploads it into the received folder.
/// </summary>
public sealed class LocalBridgeServer
{
    /// <summary>
    /// The page's script posts the raw file as the request body, with the name in the query, which
    /// is the shape HandleAsync reads.
    /// </summary>
    private const string Page = """
        <!doctype html>
        <html lang="pt-BR">
        <head>
        <meta charset="utf-8">
        <meta name="viewport" content="width=device-width, initial-scale=1">
        <title>ClipGen Pro — Local Bridge</title>
        </head>
        <body style="font-family: sans-serif; padding: 24px; background: #060914; color: #edf2ff">
        <h2>Enviar vídeo para o PC</h2>
        <p>Escolha um vídeo do celular e toque em Enviar.</p>
        <input id="video" type="file" accept="video/*">
        <p><button onclick="send()">Enviar</button></p>
        <p id="status"></p>
        <script>
        async function send() {
          const file = document.getElementById('video').files[0];
          const status = document.getElementById('status');
          if (!file) { status.textContent = 'Escolha um vídeo primeiro.'; return; }
          status.textContent = 'Enviando...';
          const response = await fetch('/upload?name=' + encodeURIComponent(file.name), { method: 'POST', body: file });
          status.textContent = await response.text();
        }
        </script>
        </body>
        </html>
        """;

    private HttpListener? _listener;
    private string _folder = "";

    public bool IsRunning => _listener?.IsListening == true;

    public string Url { get; private set; } = "";

    public void Start(string folder, int port)
    {
        Directory.CreateDirectory(folder);
        var listener = new HttpListener();
        // The + host matches any host name, so requests to the LAN address shown in Url reach this
        // listener.
        listener.Prefixes.Add($"http://+:{port}/");
        listener.Start();
        _listener = listener;
        _folder = folder;
        // Url names the first non-loopback IPv4 address found, or localhost when there is none.
        Url = $"http://{FindLocalAddress()}:{port}/";
        // The accept loop is not awaited, so Start returns as soon as the listener is up.
        _ = ListenAsync(listener);
    }

    public void Stop()
    {
        // Closing makes the pending GetContextAsync fail while IsListening is false, which ends
        // the accept loop quietly; IsRunning turns false once the field is null.
        _listener?.Close();
        _listener = null;
    }

    private async Task ListenAsync(HttpListener listener)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }

            // Each request runs on its own, so a slow upload does not hold up the next accept.
            _ = Task.Run(() => HandleAsync(context, _folder));
        }
    }

    private static async Task HandleAsync(HttpListenerContext context, string folder)
    {
        var response = context.Response;
        var answer = Page;
        response.ContentType = "text/html; charset=utf-8";
        try
        {
            // Any method other than POST, on any path, gets the page.
            if (context.Request.HttpMethod == "POST")
            {
                // Only the file-name part of the sent name is kept, so an upload cannot leave the folder.
                var name = Path.GetFileName(context.Request.QueryString["name"] ?? "");
                // An existing file of the same name is overwritten. An empty name resolves to the
                // folder itself, so the create fails and the reply is a 400.
                await using (var file = File.Create(Path.Combine(folder, name)))
                    await context.Request.InputStream.CopyToAsync(file);
                answer = $"✅ Vídeo recebido no PC: {name}";
            }
        }
        catch (Exception ex)
        {
            response.StatusCode = 400;
            answer = $"❌ Falha ao receber o vídeo: {ex.Message}";
        }

        // Page, success and failure share one reply path: UTF-8 text, still labelled as HTML, with
        // its byte length set before writing.
        var bytes = Encoding.UTF8.GetBytes(answer);
        response.ContentLength64 = bytes.Length;
        await response.OutputStream.WriteAsync(bytes);
        response.Close();
    }

    private static string FindLocalAddress()
    {
        return NetworkInterface.GetAllNetworkInterfaces()
            .SelectMany(network => network.GetIPProperties().UnicastAddresses)
            .Select(unicast => unicast.Address)
            .FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(address))
            ?.ToString() ?? "localhost";
    }
}
