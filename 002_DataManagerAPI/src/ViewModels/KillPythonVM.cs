using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// A running Python process and the record (as JSON) it works for.
    /// </summary>
    public class KillPythonVM
    {
        public int ProcessId { get; set; }
        public string TargetObjectJsonString { get; set; }
    }

    /// <summary>
    /// Tells its observers each Python process started for its target record.
    /// </summary>
    public class KillPythonVMObservable : IObservable<KillPythonVM>
    {
        private readonly List<IObserver<KillPythonVM>> observers = new List<IObserver<KillPythonVM>>();

        public string TargetObjectJsonString { get; set; }

        public IDisposable Subscribe(IObserver<KillPythonVM> observer)
        {
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }
            return new Unsubscriber(observers, observer);
        }

        /// <summary>
        /// Hands the started process on to every observer.
        /// </summary>
        public void TrackPrecountTrainingPID(KillPythonVM process)
        {
            observers.ForEach(o => o.OnNext(process));
        }

        private sealed class Unsubscriber : IDisposable
        {
            private readonly List<IObserver<KillPythonVM>> observers;
            private readonly IObserver<KillPythonVM> observer;

            public Unsubscriber(List<IObserver<KillPythonVM>> observers, IObserver<KillPythonVM> observer)
            {
                this.observers = observers;
                this.observer = observer;
            }

            public void Dispose()
            {
                observers.Remove(observer);
            }
        }
    }

    /// <summary>
    /// Keeps, per process group (e.g. "PrecountTraining"), the Python processes running for each target record, so
    /// that they can be found and ended.
    /// </summary>
    public class KillPythonVMObserver : IObserver<KillPythonVM>
    {
        public static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, int>> RunningProcesses =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, int>>();

        private readonly string name;
        private IDisposable unsubscriber;

        public KillPythonVMObserver(string name)
        {
            this.name = name;
        }

        public void Subscribe(KillPythonVMObservable observable)
        {
            unsubscriber = observable.Subscribe(this);
        }

        public void OnNext(KillPythonVM value)
        {
            RunningProcesses.GetOrAdd(name, _ => new ConcurrentDictionary<string, int>())[value.TargetObjectJsonString ?? ""] = value.ProcessId;
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
            unsubscriber?.Dispose();
        }
    }
}
