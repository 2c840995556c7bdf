/*
 * Declares the shared shape of a mesh builder: a settings object of type T fixed at construction,
 * an empty vertex-group list that subclasses fill while building, and a TargetMesh field for the
 * mesh being built.
 */
using System.Collections.Generic;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings.MeshCreation;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.MeshGeneration
{
    public abstract class MeshCreatorBase<T> where T : MeshCreationSettings
    {
        protected Mesh TargetMesh;
        protected readonly T Settings;
        protected readonly List<VertexGroup> VertexGroups;

        public abstract Mesh CreateMesh();

        public abstract IEnumerable<VertexGroup> GetVertexGroups();

        protected MeshCreatorBase(T meshCreationSettings)
        {
            this.Settings = meshCreationSettings;
            VertexGroups = new List<VertexGroup>();
        }
    }
}
