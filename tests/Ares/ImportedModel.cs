using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.FileIOService;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;

namespace Tests.Ares
{
    /// <summary>
    /// A glTF model made for the tests (a root with a housing and a cover, two 1 m boxes side by side), loaded as a user loads it:
    /// through the app's load path (SceneManagementMediator.LoadLocalModelAsync, what a pick in the file browser calls) and
    /// confirmed on its loading cube's tool bar once the cube is ready.
    /// </summary>
    public static class ImportedModel
    {
        static readonly Dictionary<AresAppFixture, SceneFileInfo> Shared = new Dictionary<AresAppFixture, SceneFileInfo>();

        /// <summary>The "pump" model the app's tests share (imported on first use).</summary>
        public static SceneFileInfo Pump(AresAppFixture app)
        {
            // A space loaded since then (a test's) has replaced the space's models: the pump is imported again.
            if (!Shared.TryGetValue(app, out var pump) || pump.Tree == null || pump.LocalModelData.Roots[0] == null) Shared[app] = pump = Import(app, "pump");
            return pump;
        }

        public static HierarchyTreeElement Part(this SceneFileInfo model, string name) => model.Tree.GetHierarchyNodeByName(name);

        /// <summary>Writes the model file under the app's persistent folder and loads it; returns the confirmed model's scene file.</summary>
        /// <param name="gltf">The model file's content (else the pump's).</param>
        /// <param name="confirmed">Called as the import completes (its ImportCompleted), after the app's own listeners.</param>
        public static SceneFileInfo Import(AresAppFixture app, string name, string gltf = null, Action<CADImportProgressContainer> confirmed = null)
        {
            var (loader, id) = Load(app, name, gltf);
            return Confirm(app, loader, id, confirmed);
        }

        /// <summary>Writes the model file and loads it (see the file's overload).</summary>
        public static (ARESObjectLoader loader, int id) Load(AresAppFixture app, string name, string gltf = null)
        {
            var file = new CalriNiaFile($@"root\persistentpath\{name}.gltf");
            File.WriteAllText(file.FullSystemPath, gltf ?? Gltf(), new UTF8Encoding(false));
            return Load(app, file);
        }

        /// <summary>Loads the file (or runs the user's pick that loads it); returns its loading cube once the cube shows its tool bar (the
        /// model imported, its tree built and prepared for selection, not yet confirmed), with the import's id.</summary>
        public static (ARESObjectLoader loader, int id) Load(AresAppFixture app, ICalriNiaFile file, Action pick = null)
        {
            var session = app.Session;
            var progress = session.SceneComponent<CADImportProgressHandler>();
            int before = progress.Loaders.Count;
            session.InFrame(pick ?? (() => session.SceneComponent<SceneManagementMediator>().LoadLocalModelAsync(new ModelImportArgs(file))));
            ARESObjectLoader loader = null;
            if (!session.TickUntil(() => (loader = progress.Loaders.Values.LastOrDefault()) != null && progress.Loaders.Count > before
                                         && loader.GetComponentInChildren<LoadingCubeToolBar>(true).gameObject.activeInHierarchy, 20))
                throw new TimeoutException($"the loading cube of {file.FileName} did not finish");
            return (loader, progress.Loaders.Single(l => l.Value == loader).Key);
        }

        /// <summary>Confirms the import on its cube's tool bar; returns the confirmed model's scene file.</summary>
        public static SceneFileInfo Confirm(AresAppFixture app, ARESObjectLoader loader, int id, Action<CADImportProgressContainer> confirmed = null)
        {
            var session = app.Session;
            var progress = session.SceneComponent<CADImportProgressHandler>();
            CADImportProgressContainer completed = null;
            EventHandler<CADImportProgressContainer> onCompleted = (_, container) =>
            {
                if (container.Arguments.ImportId != id) return;
                completed = container;
                confirmed?.Invoke(container);
            };
            progress.ImportCompleted += onCompleted;
            try
            {
                session.Click(loader.gameObject.Button("_confirmImport"));
                if (!session.TickUntil(() => completed != null, 20)) throw new TimeoutException($"import {id} was not confirmed");
            }
            finally
            {
                progress.ImportCompleted -= onCompleted;
            }
            session.SceneComponent<SceneManagementMediator>().SceneObjectRegistry.TryGetLocalModelByImportId(id, out var model);
            return model;
        }

        /// <summary>The model file: two boxes (8 corners, 12 triangles each, counter-clockwise seen from outside, one shared mesh) under a
        /// root node.</summary>
        internal static string Gltf()
        {
            var positions = new float[] { -0.5f, -0.5f, -0.5f, 0.5f, -0.5f, -0.5f, 0.5f, 0.5f, -0.5f, -0.5f, 0.5f, -0.5f,
                                          -0.5f, -0.5f, 0.5f, 0.5f, -0.5f, 0.5f, 0.5f, 0.5f, 0.5f, -0.5f, 0.5f, 0.5f };
            var indices = new ushort[] { 0, 1, 2, 0, 2, 3, 4, 6, 5, 4, 7, 6, 0, 5, 1, 0, 4, 5, 3, 6, 7, 3, 2, 6, 0, 7, 4, 0, 3, 7, 1, 6, 2, 1, 5, 6 };
            var bytes = new byte[96 + 72];
            Buffer.BlockCopy(positions, 0, bytes, 0, 96);
            Buffer.BlockCopy(indices, 0, bytes, 96, 72);
            return @"{ ""asset"": { ""version"": ""2.0"" }, ""scene"": 0, ""scenes"": [ { ""nodes"": [ 0 ] } ],
  ""nodes"": [ { ""name"": ""Pump"", ""children"": [ 1, 2 ] },
               { ""name"": ""Housing"", ""mesh"": 0, ""translation"": [ -1, 0, 0 ] },
               { ""name"": ""Cover"", ""mesh"": 0, ""translation"": [ 1, 0, 0 ] } ],
  ""meshes"": [ { ""primitives"": [ { ""attributes"": { ""POSITION"": 0 }, ""indices"": 1 } ] } ],
  ""buffers"": [ { ""byteLength"": 168, ""uri"": ""data:application/octet-stream;base64," + Convert.ToBase64String(bytes) + @""" } ],
  ""bufferViews"": [ { ""buffer"": 0, ""byteOffset"": 0, ""byteLength"": 96 }, { ""buffer"": 0, ""byteOffset"": 96, ""byteLength"": 72 } ],
  ""accessors"": [ { ""bufferView"": 0, ""componentType"": 5126, ""count"": 8, ""type"": ""VEC3"", ""min"": [ -0.5, -0.5, -0.5 ], ""max"": [ 0.5, 0.5, 0.5 ] },
                   { ""bufferView"": 1, ""componentType"": 5123, ""count"": 36, ""type"": ""SCALAR"" } ] }";
        }
    }
}
