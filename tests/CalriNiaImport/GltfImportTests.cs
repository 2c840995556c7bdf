using System;
using System.IO;
using System.Text;
using CalriNia.ARES.Systems.Import.CADImport;
using CalriNia.Player.Ares;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>
    /// A .gltf file imported through the general import service (glTF importer over the glTFast stand-in): the model comes in
    /// under a root named after the file, on the import layer, below the app world's model root.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class GltfImportTests
    {
        private readonly AresAppFixture _app;
        public GltfImportTests(AresAppFixture app) => _app = app;

        // One triangle: three float3 positions (36 bytes) and three ushort indices (6 bytes, padded to 8).
        private static string TriangleGltf()
        {
            var bytes = new byte[44];
            float[] positions = { 0, 0, 0, 1, 0, 0, 0, 1, 0 };
            Buffer.BlockCopy(positions, 0, bytes, 0, 36);
            ushort[] indices = { 0, 1, 2 };
            Buffer.BlockCopy(indices, 0, bytes, 36, 6);
            return @"{
  ""asset"": { ""version"": ""2.0"" },
  ""scene"": 0,
  ""scenes"": [ { ""nodes"": [ 0 ] } ],
  ""nodes"": [ { ""name"": ""Plate"", ""mesh"": 0, ""translation"": [ 0, 2, 0 ] } ],
  ""meshes"": [ { ""primitives"": [ { ""attributes"": { ""POSITION"": 0 }, ""indices"": 1 } ] } ],
  ""buffers"": [ { ""byteLength"": 44, ""uri"": ""data:application/octet-stream;base64," + Convert.ToBase64String(bytes) + @""" } ],
  ""bufferViews"": [ { ""buffer"": 0, ""byteOffset"": 0, ""byteLength"": 36 }, { ""buffer"": 0, ""byteOffset"": 36, ""byteLength"": 6 } ],
  ""accessors"": [
    { ""bufferView"": 0, ""componentType"": 5126, ""count"": 3, ""type"": ""VEC3"", ""min"": [ 0, 0, 0 ], ""max"": [ 1, 1, 0 ] },
    { ""bufferView"": 1, ""componentType"": 5123, ""count"": 3, ""type"": ""SCALAR"" }
  ]
}";
        }

        [Fact]
        public void Gltf_ImportsUnderARootNamedAfterTheFile_OnTheImportLayer()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var importService = CalnoDex.GetService<ICalriNiaGeneralImportService>();
            importService.SetSettings(".gltf", new CADImportSettings(Quaternion.identity, Vector2.one, true, Vector3.one));

            // The file as the file browser names it; written where the app's file system maps it.
            var file = new CalriNiaFile(@"root\persistentpath\pump-plate.gltf");
            File.WriteAllText(file.FullSystemPath, TriangleGltf(), new UTF8Encoding(false));

            FileImportEventArgs completed = null, failed = null;
            EventHandler<FileImportEventArgs> onCompleted = (_, a) => completed = a;
            EventHandler<FileImportEventArgs> onFailed = (_, a) => failed = a;
            importService.ImportCompletedSuccessfully += onCompleted;
            importService.ImportFailed += onFailed;
            GameObject root = null;
            try
            {
                Assert.True(importService.TryImport(file, out var args));
                Assert.True(_app.Session.TickUntil(() => completed == args || failed == args, 20));
                Assert.Equal(CustomImportState.FinishedSuccess, args.State);

                root = Assert.Single(args.RootGameObjects);
                // Named after the file without extension.
                Assert.Equal("pump-plate", root.name);
                Assert.Same(CalnoDex.AppWorldService.ModelRoot.transform, root.transform.parent);
                var plate = Assert.Single(root.GetComponentsInChildren<MeshFilter>());
                Assert.Equal("Plate", plate.name);
                Assert.Equal(AresStart.ImportLayer, plate.gameObject.layer);
                Assert.Equal(new Vector3(0, 2, 0), plate.transform.localPosition);
                Assert.Equal(3, plate.sharedMesh.vertexCount);
            }
            finally
            {
                importService.ImportCompletedSuccessfully -= onCompleted;
                importService.ImportFailed -= onFailed;
                if (root != null) UnityEngine.Object.Destroy(root);
                _app.Session.Tick();
            }
        }
    }
}
