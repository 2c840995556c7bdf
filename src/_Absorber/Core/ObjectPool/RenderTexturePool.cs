/*
 * Wraps Unity's generic ObjectPool for render textures, building each texture either from a
 * descriptor or from explicit size and format values. The internal pool calls CreateFunc when it
 * has no texture to hand out and GetFunc on each fetch, which recreates GPU memory if needed. It
 * calls ReleaseFunc on return, which frees that memory but keeps the object, and DestroyFunc when
 * textures are discarded.
 */
using System;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Pool;
using ZLogger;

namespace _Absorber.Core.ObjectPool
{
    /// <summary>
    /// Render Texture implementation of the Absorber ObjectPool, uses Unity's default.
    /// </summary>
    [AbsLog]
    public class RenderTexturePool : IObjectPool<RenderTexture>, IDisposable
    {
        private readonly UnityEngine.Pool.ObjectPool<RenderTexture> _internalPool;
            
        private readonly int _width;

        private readonly int _height;

        private readonly int _depth;

        private readonly RenderTextureFormat _format;

        private readonly RenderTextureReadWrite _readWrite;
        /// <summary>
        /// Set only by the descriptor constructor; when it has a value, CreateFunc ignores the
        /// individual size and format fields.
        /// </summary>
        private readonly RenderTextureDescriptor? _textureDescriptor;

        public RenderTexturePool(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            _width = width;
            _height = height;
            _depth = depth;
            _format = format;
            _readWrite = readWrite;
            _internalPool = new UnityEngine.Pool.ObjectPool<RenderTexture>(CreateFunc, GetFunc, ReleaseFunc, DestroyFunc);
        }

        public RenderTexturePool(RenderTextureDescriptor desc)
        {
            _textureDescriptor = desc;
            _internalPool = new UnityEngine.Pool.ObjectPool<RenderTexture>(CreateFunc, GetFunc, ReleaseFunc, DestroyFunc);
        }

        private static void DestroyFunc(RenderTexture obj)
        {
            UnityEngine.Object.DestroyImmediate(obj);
        }

        private static void ReleaseFunc(RenderTexture obj)
        {
            // Frees the GPU memory but keeps the RenderTexture object, so GetFunc has to recreate
            // it on the next fetch.
            obj.Release();
        }

        private static void GetFunc(RenderTexture obj)
        {
            if(!obj.IsCreated())
                obj.Create();
        }

        private RenderTexture CreateFunc()
        {
            // The object initializer binds only to the second constructor call, so
            // enableRandomWrite is forced on only for textures built from the explicit fields;
            // descriptor textures keep whatever the descriptor specifies.
            return _textureDescriptor != null? new RenderTexture(_textureDescriptor.Value) : new RenderTexture(_width, _height, _depth, _format, _readWrite)
                { enableRandomWrite = true };
        }

        public RenderTexture Get()
        {
            return _internalPool.Get();
        }

        public PooledObject<RenderTexture> Get(out RenderTexture v)
        {
            return _internalPool.Get(out v);
        }

        public void Release(RenderTexture element)
        {
            _internalPool.Release(element);
        }

        public void Clear()
        {
            _internalPool.Clear();
        }

        public int CountInactive => _internalPool.CountInactive;

        public void Dispose()
        {
            _internalPool.Dispose();
        }
    }
}
