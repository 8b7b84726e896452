namespace Zenlevel.HOG.UI
{
	/// <summary>
	/// Drives one Penner easing function across a frame range: the end frame can be given at
	/// construction or later through Start, and Next turns the current frame into an interpolated
	/// value.
	/// </summary>
	public class MarkupEasing
	{
		public readonly PennerEasingFunctions.Function EasingFunction;

		private readonly PennerEasingFunctions.PennerEaseFn easing;

		private readonly int startFrame;

		public int EndFrame;

		public MarkupEasing(PennerEasingFunctions.Function easingFn, int startFrame, int endFrame)
		{
			this.startFrame = startFrame;
			EndFrame = endFrame;
			easing = PennerEasingFunctions.GetFunctionRef(EasingFunction = easingFn);
		}

		/// <summary>
		/// The default endFrame of -1 leaves the range open until Start supplies a real end frame.
		/// </summary>
		public MarkupEasing(string easingFn, int startFrame, int endFrame = -1)
			: this(PennerEasingFunctions.GetFunctionType(easingFn), startFrame, endFrame)
		{
		}

		public MarkupEasing Start(int endFrame = -1)
		{
			if (endFrame >= 0)
			{
				EndFrame = endFrame;
			}
			return this;
		}

		public double GetProgress(int currentFrame)
		{
			// With start 10 and end 30, frame 20 gives 0.5, and frames outside the range give
			// values below 0 or above 1; equal start and end frames divide by zero and yield
			// infinity or NaN.
			return (double)(currentFrame - startFrame) / (double)(EndFrame - startFrame);
		}

		public double Next(int currentFrame, double startValue, double endValue)
		{
			// Arguments follow the Penner order of elapsed time, start value, change in value and
			// duration, all measured in frames from startFrame.
			return easing(currentFrame - startFrame, startValue, endValue - startValue, EndFrame - startFrame);
		}

		public override string ToString()
		{
			return string.Format("[MarkupEasing] starts:{0}, ends:{1}, fn:{2}", startFrame, EndFrame, EasingFunction);
		}
	}
}
