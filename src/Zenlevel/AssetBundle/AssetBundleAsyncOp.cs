/*
 * Drives a load operation as a polled state machine. The first MoveNext moves from None to
 * InProgress, calls Start and polls IsDone immediately. Later calls keep polling until IsDone
 * returns true, then move to Done and call Finished once. MoveNext returns false while running and
 * true once done. Reset returns the state to None, so the next MoveNext calls Start again.
 */
using System.Collections;

namespace Zenlevel.AssetBundle
{
	public abstract class AssetBundleAsyncOp : IEnumerator
	{
		public enum State
		{
			None, InProgress, Done
		}

		public abstract void Stop(string error = null);
		public abstract bool IsDone();

		protected AssetBundleAsyncOp()
		{
		}

		public object Current
		{
			get { return null; }
		}

		public float Progress { get; protected set; }
		public string Error { get; protected set; }
		public bool HasStarted { get { return this.state != State.None; } }
		public bool InProgress { get { return this.state == State.InProgress; } }

		private State state;

		#region IEnumerator
		protected virtual void Start()
		{
		}

		protected virtual void Finished()
		{
		}

        public bool MoveNext()
        {
			switch (this.state)
			{
				case State.None:
					this.state = State.InProgress;
					this.Start();
					return this.MoveNext();
				case State.InProgress:
					bool isDone = this.IsDone();
					if (!isDone)
						return false;

					this.state = State.Done;
					this.Finished();
					return true;
				default:
					return true;
			}
        }

        public void Reset()
        {
            this.Progress = 0;
            this.Error = null;
            this.state = State.None;
        }
        #endregion
	}
}
