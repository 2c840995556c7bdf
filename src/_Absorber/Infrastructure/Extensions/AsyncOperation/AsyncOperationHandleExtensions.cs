/*
 * Ties an Addressables handle to a GameObject's lifetime, so the handle is released when that
 * object is destroyed.
 */
using _Absorber.Infrastructure.Extensions.BindableDestroy;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace _Absorber.Infrastructure.Extensions.AsyncOperation
{
	public static class AsyncOperationHandleExtensions
	{
		public static AsyncOperationHandle BindTo(this AsyncOperationHandle self, GameObject obj)
		{
			return self.BindTo(obj, () =>
			{
				// The IsValid check skips the release when the handle has already been released or
				// is invalid.
				if (self.IsValid()) Addressables.ReleaseInstance(self);
			});
		}
		public static AsyncOperationHandle<T> BindTo<T>(this AsyncOperationHandle<T> self, GameObject obj)
		{
			return self.BindTo(obj, () =>
			{
				if (self.IsValid()) Addressables.ReleaseInstance(self);
			});
		}
	}
}
