/*
 * Declares the hierarchy service, which builds HierarchyTree objects from Unity transforms and
 * tracks which model trees are placed in the space. CreateTreeFromTransform and AddTreeElement are
 * awaitable UniTasks, while deletion and the calls that add or remove trees from the space are
 * synchronous. AllModelTrees and AllModelInSpace are read-only lists, and Register attaches a
 * callback for a given HierarchyStatus.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface IHierarchyService : IVeldeLinService
    {
        IHierarchyTreeProfile DefaultHierarchyProfile { get; }

        event Action<HierarchyTree> SpaceRootTreeUpdated;

        List<HierarchyTreeElement> GetAllElementsFromAllTrees();

        UniTask CreateTreeFromTransform(Transform root, bool isSpaceRoot, IHierarchyTreeProfile profile = null);

        /// <summary>
        /// hierarchyTree is optional and null by default, here and in DeleteTreeElement.
        /// </summary>
        UniTask AddTreeElement(Transform currenTransform, Transform parentTransform, HierarchyTreeElementType treeElementType, HierarchyTree hierarchyTree = null);

        void DeleteTreeElement(string objectName, Transform parentTransform, HierarchyTree hierarchyTree = null);

        void AddModelTreeToSpace(HierarchyTree tree);

        void RemoveModelTreeFromSpace(HierarchyTree tree);

        void DeleteTree(HierarchyTree tree);

        IReadOnlyList<HierarchyTree> AllModelTrees { get; }

        IReadOnlyList<HierarchyTree> AllModelInSpace { get; }

        HierarchyTree SpaceRootTree { get; }

        void Register(HierarchyStatus status, Action<BaseTreeEventArgs> action);

        void Initialize(BaseCalriNiaHierarchyServiceConfiguration hierarchyServiceConfig, Type hierarchyServiceInterface);
    }
}
