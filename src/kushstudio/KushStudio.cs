/*
 * Shows a borderless splash window that fades in, animates cubes, a logo and a progress bar for a
 * fixed time, then opens a web address in a separate browser window and fades out. Main picks the
 * address and hands it to Splash. A 16 ms timer calls Step, which sets opacity from elapsed time
 * and forces a repaint. OnPaint derives every animated value from that same elapsed time. Launch
 * runs once, when elapsed time first passes Total: it tries known Edge and Chrome install paths
 * and falls back to the shell.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

internal static class KushStudio
{
    // Adresse par défaut (bundlée). Un fichier studio-url.txt à côté de l'exe la
    // remplace — ça évite d'avoir à recompiler/re-télécharger l'installeur si l'URL change.
    private const string DefaultUrl = "https://hotel-server.example/KushHotel/studio.php?app=1";

    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        string url = DefaultUrl;
        try
        {
            string cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "studio-url.txt");
            if (File.Exists(cfg))
            {
                string u = File.ReadAllText(cfg).Trim();
                Uri parsed;
                // Only an absolute http or https value replaces the default. Anything else, an
                // empty file or a read error (swallowed by the catch) leaves DefaultUrl in place.
                if (Uri.TryCreate(u, UriKind.Absolute, out parsed) && (parsed.Scheme == "https" || parsed.Scheme == "http")) url = u;
            }
        }
        catch { }

        Application.Run(new Splash(url));
    }
}

internal sealed class Splash : Form
{
    /// <summary>
    /// Milliseconds: opacity rises over the first 450, holds until 2600, where the browser is
    /// launched, then falls over 500 more, so the window closes about 3100 ms after start.
    /// </summary>
    private const double Total = 2600, FadeIn = 450, FadeOut = 500;
    private readonly string url;
    private readonly Timer timer = new Timer();
    /// <summary>
    /// Shared start time for Step and OnPaint; animation follows wall-clock time rather than tick
    /// counts, so a late tick skips ahead instead of slowing everything down.
    /// </summary>
    private readonly DateTime t0 = DateTime.Now;
    /// <summary>
    /// Every fade-out tick has ms &gt;= Total, so this flag keeps Launch from starting more than
    /// one browser.
    /// </summary>
    private bool launched;

    private static readonly string[] Tips = { "Démarrage des outils…", "Chargement du catalogue…", "Préparation de ton serveur…", "C’est prêt !" };
    private static readonly Color[] Cubes = { Color.FromArgb(134, 212, 95), Color.FromArgb(243, 182, 70), Color.FromArgb(234, 110, 164), Color.FromArgb(185, 140, 255), Color.FromArgb(90, 169, 230) };

    public Splash(string url)
    {
        this.url = url;
        Text = "Kush Studio";
        FormBorderStyle = FormBorderStyle.None;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(560, 320);
        BackColor = Color.FromArgb(13, 9, 18);
        DoubleBuffered = true;
        // Starts invisible; the first tick of Step raises opacity from elapsed time.
        Opacity = 0;
        ShowInTaskbar = true;
        TopMost = true;
        try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }
        timer.Interval = 16;
        timer.Tick += (s, e) => Step();
        timer.Start();
    }

    private void Step()
    {
        double ms = (DateTime.Now - t0).TotalMilliseconds;
        // Example: at 225 ms, opacity is 225 / 450 = 0.5.
        if (ms < FadeIn) Opacity = ms / FadeIn;
        else if (ms < Total) Opacity = 1;
        else
        {
            if (!launched) { launched = true; Launch(); }
            // Example: at 2850 ms, o = 1 - 250 / 500 = 0.5; at 3100 ms it reaches 0, and the timer
            // is stopped before Close so no further tick touches the closed form.
            double o = 1 - (ms - Total) / FadeOut;
            if (o <= 0) { timer.Stop(); Close(); return; }
            Opacity = o;
        }
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        int W = ClientSize.Width, H = ClientSize.Height;
        double ms = (DateTime.Now - t0).TotalMilliseconds;
        // Clamped to 1 so the bar stays full and the tip index stays in range after Total.
        double ratio = Math.Min(1, ms / Total);

        using (LinearGradientBrush bg = new LinearGradientBrush(new Rectangle(0, 0, W, H), Color.FromArgb(59, 29, 90), Color.FromArgb(13, 9, 18), 90f))
            g.FillRectangle(bg, 0, 0, W, H);

        using (Pen ink = new Pen(Color.FromArgb(7, 5, 11), 6)) g.DrawRectangle(ink, 3, 3, W - 6, H - 6);

        for (int i = 0; i < Cubes.Length; i++)
        {
            // Phase advances about 2π per second, each cube lagging 0.75 rad; the negative half of
            // the sine is clamped to 0, so a cube rests at y = 70 and hops up to 18 px.
            double phase = ms / 1000.0 * 6.283 - i * 0.75;
            int ty = 70 - (int)(Math.Max(0, Math.Sin(phase)) * 18);
            int tx = W / 2 - 80 + i * 34;
            using (SolidBrush b = new SolidBrush(Cubes[i])) g.FillRectangle(b, tx, ty, 24, 24);
            using (Pen ink = new Pen(Color.FromArgb(7, 5, 11), 4)) g.DrawRectangle(ink, tx, ty, 24, 24);
        }

        StringFormat center = new StringFormat { Alignment = StringAlignment.Center };
        using (Font logo = new Font("Consolas", 30, FontStyle.Bold))
        {
            SizeF s1 = g.MeasureString("KUSH", logo), s2 = g.MeasureString("HOTEL", logo);
            // The two words overlap by 14 px, and the combined width is centred. Black copies
            // drawn 4 px down and right, before the coloured text, act as a shadow.
            float x = (W - (s1.Width + s2.Width - 14)) / 2;
            g.DrawString("KUSH", logo, Brushes.Black, x + 4, 124);
            g.DrawString("HOTEL", logo, Brushes.Black, x + s1.Width - 14 + 4, 124);
            using (SolidBrush kush = new SolidBrush(Color.FromArgb(134, 212, 95))) g.DrawString("KUSH", logo, kush, x, 120);
            using (SolidBrush hotel = new SolidBrush(Color.FromArgb(243, 182, 70))) g.DrawString("HOTEL", logo, hotel, x + s1.Width - 14, 120);
        }
        using (Font bold = new Font("Consolas", 13, FontStyle.Bold))
        using (SolidBrush blink = new SolidBrush(Color.FromArgb((int)(140 + 100 * Math.Abs(Math.Sin(ms / FadeIn))), 185, 140, 255)))
            g.DrawString("S  T  U  D  I  O", bold, blink, new RectangleF(0, 176, W, 24), center);

        Rectangle bar = new Rectangle(W / 2 - 180, 222, 360, 18);
        using (SolidBrush track = new SolidBrush(Color.FromArgb(26, 19, 38))) g.FillRectangle(track, bar);
        // Skips the fill while its width would be under about 3.6 px of the 360 px bar.
        if (ratio > 0.01)
        {
            Rectangle fill = new Rectangle(bar.X, bar.Y, (int)(bar.Width * ratio), bar.Height);
            using (LinearGradientBrush fb = new LinearGradientBrush(bar, Color.FromArgb(134, 212, 95), Color.FromArgb(234, 110, 164), 0f))
                g.FillRectangle(fb, fill);
        }
        using (Pen ink = new Pen(Color.FromArgb(7, 5, 11), 4)) g.DrawRectangle(ink, bar);

        using (Font small = new Font("Consolas", 10))
        using (SolidBrush mute = new SolidBrush(Color.FromArgb(168, 152, 191)))
            g.DrawString(Tips[Math.Min(Tips.Length - 1, (int)(ratio * Tips.Length))], small, mute, new RectangleF(0, 256, W, 20), center);
    }

    private void Launch()
    {
        string profile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "KushStudio");
        try { Directory.CreateDirectory(profile); } catch { }
        // Quotes in the URL are percent-encoded so they cannot close the quoted --app value. The
        // separate user-data-dir keeps this window's profile apart from the user's usual browser
        // profile.
        string args = "--app=\"" + url.Replace("\"", "%22") + "\" --user-data-dir=\"" + profile + "\" --window-size=1360,860 --no-first-run --no-default-browser-check";
        string pf = Environment.GetEnvironmentVariable("ProgramFiles") ?? "";
        string pf86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? "";
        string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        string[] candidates = {
            Path.Combine(pf86,  "Microsoft\\Edge\\Application\\msedge.exe"),
            Path.Combine(pf,    "Microsoft\\Edge\\Application\\msedge.exe"),
            Path.Combine(pf,    "Google\\Chrome\\Application\\chrome.exe"),
            Path.Combine(pf86,  "Google\\Chrome\\Application\\chrome.exe"),
            Path.Combine(local, "Google\\Chrome\\Application\\chrome.exe")
        };
        // The first candidate that exists and starts wins; a missing file or a start exception
        // moves on to the next path.
        foreach (string path in candidates)
        {
            try { if (!File.Exists(path)) continue; ProcessStartInfo psi = new ProcessStartInfo(path, args); psi.UseShellExecute = false; Process.Start(psi); return; }
            catch { continue; }
        }
        // Reached only when no candidate started: the default shell handler opens the URL, and if
        // that throws too, the address is shown so the user can open it by hand.
        try { ProcessStartInfo psi = new ProcessStartInfo(url); psi.UseShellExecute = true; Process.Start(psi); }
        catch { MessageBox.Show("Impossible d’ouvrir le Studio. Ouvre cette adresse dans ton navigateur :\n" + url, "Kush Studio"); }
    }
}
