/*
 * Points the game at a config served by a local HttpListener and checks what the served values
 * change: the URLs that get opened, the banner id, the pause between interstitials and the ads
 * placeholder text. PlayWithConfig serves on a port that FreePort finds free, passes that address
 * as --config-url and returns the output of Host.Play. A port with no server behind it, or a value
 * that isn't a number, shows the defaults the game uses instead.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

public class ConfigAndAdsTests
{
    /// <summary>Serves the config on 127.0.0.1, after a delay, while the run lasts.</summary>
    static string PlayWithConfig(string config, string commands, int delayMs = 0)
    {
        using (var listener = new HttpListener())
        {
            string url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() => {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // Once Play returns, the using block closes the listener, so a blocked
                    // GetContext fails and the catch ends the serving task.
                    try { context = listener.GetContext(); } catch (HttpListenerException) { return; }
                    // The delay applies to every request; the placeholder test passes 3000 ms so
                    // that the config arrives late.
                    Thread.Sleep(delayMs);
                    byte[] body = Encoding.UTF8.GetBytes(config);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            return Host.Play(commands, false, "--config-url", url + "config.txt");
        }
    }

    static int FreePort()
    {
        // Port 0 lets the system pick a free port, which is read back and then released for the
        // listener to take.
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        int port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return port;
    }

    [Fact]
    public void ConfigGivesServedValuesAndDefaultsForMissingKeysAndNoServer()
    {
        // The served config sets only two keys, so the more-games URL must still come from its
        // default.
        string output = PlayWithConfig("RATE_GAME_URL=http://127.0.0.1/rate\nADMOB_BANNER_ID_ANDROID=BANNER_FROM_CONFIG\n",
                "wait 300\nclick OnRateGamePressed\nclick OnMoreGamesPressed\n");
        Assert.Contains("Application.OpenURL http://127.0.0.1/rate", output);
        Assert.Contains("Application.OpenURL MORE_GAMES_URL_PLACEHOLDER", output);
        // The banner is asked for with the configured id, child-directed.
        Assert.Contains("Ad request BANNER_FROM_CONFIG max_ad_content_rating=G npa=1 childDirected=True", output);

        // Nothing listens on the fresh port, so loading fails and every URL keeps its default.
        output = Host.Play("click OnRateGamePressed\n", false, "--config-url", "http://127.0.0.1:" + FreePort() + "/config.txt");
        Assert.Contains("Can't load config", output);
        Assert.Contains("Application.OpenURL RATE_GAME_URL_PLACEHOLDER", output);
    }

    /// <summary>
    /// Split yields one piece more than there are matches: "a X b X c" split on "X" gives three
    /// pieces, so the count is two.
    /// </summary>
    static int Count(string output, string text) { return output.Split(text).Length - 1; }

    [Fact]
    public void InterstitialShowsAtMostOncePerConfiguredPause()
    {
        string toGameAndBack = "click LoadScene GameFastTappers\nwait 5\nclick OnClosePressed\nwait 5\n";
        // Both trips come close together, so with a one-second minimum pause only the first one
        // shows an interstitial.
        string output = PlayWithConfig("MIN_PAUSE_BTW_INTERSTITIALS_SEC=1\n", "wait 300\n" + toGameAndBack + toGameAndBack);
        Assert.Equal(1, Count(output, "Interstitial shown"));

        // A value that isn't a number is reported and replaced by 180, a pause this short run
        // never outlasts, so no interstitial is shown.
        output = PlayWithConfig("MIN_PAUSE_BTW_INTERSTITIALS_SEC=soon\n", "wait 300\n" + toGameAndBack);
        Assert.Contains("using default value 180", output);
        Assert.Equal(0, Count(output, "Interstitial shown"));
    }

    [Fact]
    public void AdsPlaceholderShowsTheInstructionsUntilTheBannerLoads()
    {
        string output = PlayWithConfig("", "click SetNumPlayers 2\nclick LoadScene GameFastTappers\nwait 5\nshow\nwait 200\nshow\n", 3000);
        // Cuts from the game scene's first show up to the start of the last show, so it covers the
        // frames before the 200-step wait lets the banner load.
        string beforeBanner = output.Substring(output.IndexOf("scene GameFastTappers"), output.LastIndexOf("scene ") - output.IndexOf("scene GameFastTappers"));
        Assert.Contains("AdsText \"Tap your half", beforeBanner);
        Assert.DoesNotContain("AdsText", Host.LastShow(output));
    }
}
