/*
 * Wraps a Thread so the body runs inside a Logger.Indent scope. The wrapper logs a start and a
 * stop line with the managed thread ID, UI culture and name, and absorbs ThreadAbortException.
 * Both constructors create the thread, set its name and force the en-US UI culture before anything
 * can start it. Only the parameterized constructor can turn the start and stop log lines off.
 * Other members forward directly to the wrapped Thread.
 */
using System;
using System.Globalization;
using System.Security.Permissions;
using System.Threading;
using Quaretix.Installer.Extensions;
using JetBrains.Annotations;

namespace Quaretix.Installer.Utils
{
  internal class ZThread
  {
    private readonly Thread _thread;
    /// <summary>
    /// The default is true, so threads built with the parameterless-delegate constructor always log
    /// start and stop.
    /// </summary>
    private readonly bool _logThreadStartStop = true;

    [NotNull]
    private string ThreadStartLogMessage => $"Thread.Start({_thread.ManagedThreadId:D3}, {_thread.CurrentUICulture}, \"{Name}\")";

    [NotNull]
    private string ThreadStopLogMessage => $"Thread.Stop({_thread.ManagedThreadId:D3}, {_thread.CurrentUICulture}, \"{Name}\")";

    public ZThread([NotNull] ZThreadStart start, [CanBeNull] string name = null)
    {
      // The log messages are built on the new thread, so they show its ID and the culture set by
      // Init. Exceptions other than an abort still escape the thread after the stop line is
      // logged.
      _thread = new Thread(() =>
      {
        try
        {
          Logger.Log(ThreadStartLogMessage);

          using (new Logger.Indent())
          {
            start();
          }
        }
        catch (ThreadAbortException)
        {
        }
        finally
        {
          Logger.Log(ThreadStopLogMessage);
        }
      });
      // Name and culture are set before Start. Thread.Name can be assigned only once, so setting
      // it later through the Name property would throw.
      Name = name;
      Init();
    }

    public ZThread([NotNull] ParameterizedZThreadStart start, [CanBeNull] string name = null, bool logThreadStartStop = true)
    {
      _logThreadStartStop = logThreadStartStop;

      _thread = new Thread((o) =>
      {
        try
        {
          if (_logThreadStartStop) Logger.Log(ThreadStartLogMessage);

          using (new Logger.Indent())
          {
            start(o);
          }
        }
        catch (ThreadAbortException)
        {
        }
        finally
        {
          if (_logThreadStartStop) Logger.Log(ThreadStopLogMessage);
        }
      });
      Name = name;
      Init();
    }


    public void Abort()
    {
      _thread.Abort();
    }

    public void Join()
    {
      _thread.Join();
    }

    public bool Join(TimeSpan timeout)
    {
      return _thread.Join(timeout);
    }

    public bool Join(int milisecondsTimeout)
    {
      return _thread.Join(milisecondsTimeout);
    }

    public void Start()
    {
      _thread.Start();
    }

    public void Start(object o)
    {
      _thread.Start(o);
    }

    [CanBeNull]
    public string Name
    {
      get => _thread.Name;
      set => _thread.Name = value;
    }

    public bool IsBackground
    {
      get => _thread.IsBackground;
      set => _thread.IsBackground = value;
    }

    private void Init()
    {
      try
      {
        // Any failure to set the culture is ignored, and the thread keeps its default culture.
        _thread.CurrentUICulture = new CultureInfo("en-US");
      }
      catch
      {
      }
    }

    public bool IsAlive => _thread.IsAlive;


    public delegate void ZThreadStart();
    public delegate void ParameterizedZThreadStart(object obj);
  }
}
