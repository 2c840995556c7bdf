/*
 * Throttles per-frame work to an adaptive rate using two thread-pool timers. The main thread polls
 * HasTimeForMaxFPSElapsed each frame, which records Time.frameCount and consumes a flag that the
 * interval timer raises. Every three seconds a second timer turns the recorded frame growth into a
 * frame rate, takes a third of it clamped between 5 and about 20, and the interval timer adopts
 * that rate on its next tick. StartTimer must run before polling can return true.
 */
using CalriNia.VeldeLin.Core.Application;
using System;
using System.Timers;
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.CoroutineUtils
{
	public static class FPSTimer
	{
		private static Timer _timer;
		private static Timer _targetFpsDetermination;
		private const double _targetFpsDeterminationInterval = 3000;
		private const float _intervalForCalculationInSeconds = 3f;

		private const float _targetFPSRatio = 0.333f;
		private const float _minimumFps = 5;
		private const float _optimalFps = 60;

		private static int _skippedFrames;
		private static bool _isElapsed;
		private static int _lastFrameCount;
		private static volatile int _currentFrameCount;
		private static int _nextTargetFps;

		public static void StartTimer(int targetFPS)
		{
			_nextTargetFps = targetFPS;

			if (_targetFpsDetermination != null)
			{
				_targetFpsDetermination.Stop();
				_targetFpsDetermination.Dispose();
				_targetFpsDetermination = null;
			}

			_targetFpsDetermination = new Timer(_targetFpsDeterminationInterval);
			_targetFpsDetermination.Elapsed += OnTargetFPSDeterminationElapsed;
			_targetFpsDetermination.AutoReset = true;
			_targetFpsDetermination.Enabled = true;
			_targetFpsDetermination.Start();


			if (_timer != null)
			{
				_timer.Stop();
				_timer.Dispose();
				_timer = null;
			}


			// targetFPS must be positive, since it sets the first interval in milliseconds; 30
			// gives about 33.3 ms.
			_timer = new Timer(1000.0 / targetFPS);
			_timer.Elapsed += OnTimerIntervalElapsed;
			_timer.AutoReset = true;
			_timer.Enabled = true;
			_timer.Start();
		}

		public static void StopTimer()
		{
			if (_targetFpsDetermination != null)
			{
				_targetFpsDetermination.Stop();
				_targetFpsDetermination.Dispose();
			}
			_targetFpsDetermination = null;

			if (_timer != null)
			{
				_timer.Stop();
				_timer.Dispose();
			}

			_timer = null;
		}

		private static void OnTargetFPSDeterminationElapsed(object sender, ElapsedEventArgs args)
		{
			var currentFrameCount = _currentFrameCount;
			var frameDifference = (currentFrameCount - _lastFrameCount) / _intervalForCalculationInSeconds;

			// Example: 180 frames in 3 s gives 60 fps, times 0.333 is 19.98, the upper clamp, cast
			// to 19; 30 fps gives 9.99, stored as 9.
			_nextTargetFps = (int)Mathf.Clamp(_targetFPSRatio * frameDifference, _minimumFps, _optimalFps * _targetFPSRatio);
			_lastFrameCount = currentFrameCount;
		}

		/// <summary>
		/// Checks whether the timer interval has elapsed since the last call.
		/// </summary>
		/// <returns>Returns true if the interval has elapsed, else false</returns>
		public static bool HasTimeForMaxFPSElapsed()
		{
			try
			{
				_currentFrameCount = Time.frameCount;

				// The flag is cleared here, so several timer ticks between two polls still yield
				// only one true.
				if (_isElapsed)
				{
					_skippedFrames++;
					_isElapsed = false;
					return true;
				}
			}
			catch (Exception e)
			{
				CalnoDex.DebugLogError(e.Message);
			}

			return false;
		}

		private static void OnTimerIntervalElapsed(object sender, ElapsedEventArgs e)
		{
			_isElapsed = true;

			if (_nextTargetFps == 0)
			{
				_nextTargetFps = (int)_minimumFps;
			}

			var nextInterval = 1000.0 / _nextTargetFps;
			_timer.Interval = nextInterval;
		}
	}
}
