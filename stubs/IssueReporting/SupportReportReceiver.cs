// Stands in for the support server that takes issue reports: an HTTP receiver on a loopback port
// that stores each upload in a folder and answers success.
using System.Net;
using System.Net.Sockets;

namespace QuareFen.Stubs.IssueReporting;

/// <summary>
/// Receives reports posted to <see cref="Address"/> and stores each as <c>n.zip</c> in a folder,
/// with the request's query fields beside it as <c>n.txt</c> (one <c>name=value</c> a line).
/// </summary>
public sealed class SupportReportReceiver : IDisposable
{
    private readonly HttpListener listener = new();
    private readonly string folder;
    private int received;

    /// <summary>
    /// Starts listening on a free 127.0.0.1 port, storing into <paramref name="folder"/>.
    /// </summary>
    public SupportReportReceiver(string folder)
    {
        ArgumentException.ThrowIfNullOrEmpty(folder);
        Directory.CreateDirectory(folder);
        this.folder = folder;
        // The listener needs a port of its own; a loopback socket is handed a free one.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        Address = new Uri($"http://127.0.0.1:{port}/reports/");
        listener.Prefixes.Add(Address.ToString());
        listener.Start();
        _ = ReceiveAsync();
    }

    /// <summary>The address reports are posted to.</summary>
    public Uri Address { get; }

    /// <inheritdoc />
    public void Dispose() => listener.Close();

    private async Task ReceiveAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception e) when (e is HttpListenerException or ObjectDisposedException)
            {
                // The receiver was closed.
                return;
            }

            // Requests are served one at a time; a number is taken by a report received whole.
            string name = Path.Combine(folder, (received + 1).ToString());
            try
            {
                var fields = context.Request.QueryString;
                await File.WriteAllLinesAsync(name + ".txt", fields.AllKeys.Select(key => key + "=" + fields[key])).ConfigureAwait(false);
                await using (FileStream upload = File.Create(name + ".zip"))
                {
                    await context.Request.InputStream.CopyToAsync(upload).ConfigureAwait(false);
                }

                context.Response.StatusCode = (int)HttpStatusCode.OK;
                context.Response.Close();
                received++;
            }
            catch (Exception e) when (e is HttpListenerException or IOException or ObjectDisposedException)
            {
                // The sender went away while the request was read: what came of it is dropped,
                // and the next request is served.
                context.Response.Abort();
                File.Delete(name + ".txt");
                File.Delete(name + ".zip");
            }
        }
    }
}
