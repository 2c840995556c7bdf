/*
 * On each scheduled update, a Burst-compiled parallel transform job copies the local-to-world
 * matrices of the tracked transforms into a persistent native list. The transform array and the
 * matrix list stay index-aligned: additions append to both, and removals swap-back on both. The
 * stored handle lets CompleteJob and DisposeLogic wait for the job before the containers are read
 * or freed.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Visual;
using GPUInstancer;
using JobIt.Runtime.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;
namespace _Absorber.Infrastructure.Utility.GPUIExtensions
{
	[AbsLog]
	public class GpuiCrowdPositioningJob : UpdateJob<GpuiCrowdPositioningJobElement>
	{
		private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GpuiCrowdPositioningJob>());
		private static ILogger Logger => _loggerLazy.Value;

		/// <summary>
		/// Replaces an already-created logger at startup so the next access fetches a fresh one.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod()
		{
			if (_loggerLazy.IsValueCreated)
			{
				_loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GpuiCrowdPositioningJob>());
			}
		}
		
		private TransformAccessArray _transformArray;
		private NativeList<Matrix4x4> _localToWorldArray;

		[BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
		private struct LoadLocalMatrix : IJobParallelForTransform
		{
			[WriteOnly]
			public NativeArray<Matrix4x4> LocalToWorld;

			public void Execute(int index, TransformAccess transform)
			{
				// A slot whose transform is no longer valid gets identity, so every slot is still
				// written.
				if (transform.isValid)
				{
					LocalToWorld[index] = transform.localToWorldMatrix;
				}
				else
				{
					LocalToWorld[index] = Matrix4x4.identity;
				}
			}
		}

		protected override void BuildNativeContainers()
		{
			_transformArray = new TransformAccessArray(10);
			_localToWorldArray = new NativeList<Matrix4x4>(Allocator.Persistent);
		}

		protected override void DisposeLogic()
		{
			// The job may still be writing into the list, so it must finish before the containers
			// are disposed.
			_handle.Complete();

			if (_transformArray.isCreated)
			{
				_transformArray.Dispose();
			}
			
			if (_localToWorldArray.IsCreated)
			{
				_localToWorldArray.Dispose();
			}
		}

		protected override void AddJobData(GpuiCrowdPositioningJobElement data)
		{
			// Null transforms are neither stored nor counted, which keeps _jobCount equal to the
			// number of tracked transforms.
			if (data.TargetTransform == null)
			{
				return;
			}
				
			_jobCount++;
			
			_transformArray.Add(data.TargetTransform);
			// This placeholder keeps the matrix list the same length as the transform array; the
			// job overwrites it.
			_localToWorldArray.Add(Matrix4x4.identity);
		}

		protected override GpuiCrowdPositioningJobElement ReadJobDataAtIndex(int index)
		{
			return new GpuiCrowdPositioningJobElement
			{
				TargetTransform = _transformArray[index]
			};
		}

		protected override void RemoveJobDataAndSwapBack(int index)
		{
			_jobCount--;
			_localToWorldArray.RemoveAtSwapBack(index);
			_transformArray.RemoveAtSwapBack(index);
		}

		private int _jobCount = 0;
		private JobHandle _handle = default;

		protected override JobHandle ScheduleJob(JobHandle dependsOn = default)
		{
			// With nothing tracked, the incoming dependency is passed through unchanged.
			if (_jobCount == 0)
			{
				return dependsOn;
			}
			
			// The array view is taken at schedule time because Add can reallocate the list between
			// calls.
			var loadJob = new LoadLocalMatrix
			{
				LocalToWorld = _localToWorldArray.AsArray()
			};

			// Runs in batches of 32 transforms with read-only transform access.
			_handle = loadJob.ScheduleReadOnly(_transformArray, 32, dependsOn);
			return _handle;
		}

		protected override void CompleteJob()
		{
			if (_jobCount == 0)
			{
				return;
			}
			
			_handle.Complete();
		}

		protected override int JobPriority => 0;
	}
}
