/*
 * Creates a linked pair of pseudo-terminals with socat in a fresh temp folder, so the program
 * under test can open A as a serial port while the test reads and writes B. A background thread
 * appends whatever arrives on B to a buffer guarded by its own lock, and Received returns a
 * snapshot of it. Until and OnDialog let a test wait for something, or answer a modal dialog,
 * while the WinForms message loop keeps running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A socat pty pair: the program opens A, the test reads and writes B.
/// </summary>
public class PtyPair : IDisposable
{
  public string A, B;
  private Process m_Socat;
  private FileStream m_Reader, m_Writer;
  private Thread m_Thread;
  private StringBuilder m_Received = new StringBuilder();

  public PtyPair()
  {
    string dir = Path.Combine(Path.GetTempPath(), "pty" + Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(dir);
    A = Path.Combine(dir, "A");
    B = Path.Combine(dir, "B");
    m_Socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + A + " pty,raw,echo=0,link=" + B) { UseShellExecute = false });
    // socat makes the links after it starts, so B is opened only once both links exist or 5000 ms
    // have passed.
    Until(() => File.Exists(A) && File.Exists(B), 5000);
    // A buffer size of 1 sends each read and write straight to the pty instead of holding bytes in
    // the stream.
    m_Reader = new FileStream(B, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
    m_Writer = new FileStream(B, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
    m_Thread = new Thread(() =>
    {
      byte[] buffer = new byte[256];
      int n;
      try { while ((n = m_Reader.Read(buffer, 0, buffer.Length)) > 0) lock (m_Received) m_Received.Append(Encoding.ASCII.GetString(buffer, 0, n)); }
      catch (ThreadAbortException) { Thread.ResetAbort(); }
    });
    m_Thread.IsBackground = true;
    m_Thread.Start();
  }

  public string Received
  {
    get { lock (m_Received) return m_Received.ToString(); }
  }

  public void Write(string s)
  {
    byte[] b = Encoding.ASCII.GetBytes(s);
    m_Writer.Write(b, 0, b.Length);
    m_Writer.Flush();
  }

  public void Dispose()
  {
    m_Thread.Abort();
    m_Reader.Close();
    m_Writer.Close();
    m_Socat.Kill();
  }

  /// <summary>
  /// Pumps the form's messages until cond holds or ms have passed.
  /// </summary>
  public static bool Until(Func<bool> cond, int ms)
  {
    DateTime end = DateTime.Now.AddMilliseconds(ms);
    // Polls every 20 ms; Until(() => false, ms) serves as a plain wait that still runs form events
    // and timers.
    while (!cond())
    {
      if (DateTime.Now > end)
        return false;
      Application.DoEvents();
      Thread.Sleep(20);
    }
    return true;
  }

  /// <summary>
  /// Answers the next modal dialog that opens, the one on top, as a user would.
  /// </summary>
  public static System.Windows.Forms.Timer OnDialog(Action<Form> answer)
  {
    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
    timer.Interval = 100;
    // Ticks run on the UI thread, so they still fire inside the message loop of a ShowDialog that
    // blocks the caller. The timer stops before answering, so one call answers one dialog.
    timer.Tick += (s, e) =>
    {
      Form top = null;
      foreach (Form f in Application.OpenForms)
        if (f.Modal && f.Visible)
          top = f;
      if (top == null)
        return;
      timer.Stop();
      answer(top);
    };
    timer.Start();
    return timer;
  }
}
