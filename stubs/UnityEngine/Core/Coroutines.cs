// Stand-ins for the yield instructions the player loop understands, and the async operation a
// scene load or instantiation reports through.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // A running coroutine.
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal Coroutine waitingOn;
        internal Kind kind;
        internal float resumeTime;
        internal int yieldFrame;

        internal enum Kind
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Child,
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }

    /// <summary>
    /// Yielding one in a coroutine waits only one frame here, because Engine.Advance treats it like
    /// null, unlike Unity, which waits until the operation is done.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }

    public class AsyncInstantiateOperation<T> : AsyncOperation
    {
        public T[] Result { get; private set; }

        internal void Complete(T[] result)
        {
            Result = result;
            Finish();
        }
    }
}
