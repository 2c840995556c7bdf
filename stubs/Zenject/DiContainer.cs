// Stand-in for Zenject's Zenject.DiContainer: binds contracts to providers, resolves them and injects [Inject] members, fields, properties, methods and constructors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Zenject
{
    public partial class DiContainer
    {
        const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        readonly DiContainer parentContainer;
        readonly List<BindInfo> bindings = new List<BindInfo>();
        readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        readonly List<object> injectQueue = new List<object>();
        readonly HashSet<object> injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
        readonly object gate = new object();
        bool rootsResolved;

        public DiContainer()
        {
        }

        public DiContainer(DiContainer parentContainer)
        {
            this.parentContainer = parentContainer;
        }

        public DiContainer ParentContainer => parentContainer;

        /// <summary>
        /// At most one parent exists here, while Zenject's DiContainer can have several parent
        /// containers.
        /// </summary>
        public IEnumerable<DiContainer> ParentContainers => parentContainer == null ? Array.Empty<DiContainer>() : new[] { parentContainer };

        public IEnumerable<DiContainer> AncestorContainers
        {
            get
            {
                for (var c = parentContainer; c != null; c = c.parentContainer) yield return c;
            }
        }

        public bool IsInstalling { get; set; }

        public IReadOnlyList<BindInfo> AllBindings => bindings;

        public DiContainer CreateSubContainer() => new DiContainer(this);

        // ---- Binding ----

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            var info = NewBinding(typeof(TContract));
            return new ConcreteIdBinderGeneric<TContract>(this, info);
        }

        public ConcreteIdBinderNonGeneric Bind(params Type[] contractTypes)
        {
            var info = NewBinding(contractTypes);
            return new ConcreteIdBinderNonGeneric(this, info);
        }

        public ConcreteIdBinderNonGeneric Bind(IEnumerable<Type> contractTypes) => Bind(contractTypes.ToArray());

        /// <summary>Binds every interface of T to T (one shared object per binding scope).</summary>
        public FromBinderNonGeneric BindInterfacesTo<T>() => BindInterfacesTo(typeof(T));

        public FromBinderNonGeneric BindInterfacesTo(Type type)
        {
            var info = NewBinding(type.GetInterfaces());
            info.ConcreteType = type;
            return new FromBinderNonGeneric(this, info);
        }

        public FromBinderNonGeneric BindInterfacesAndSelfTo<T>() => BindInterfacesAndSelfTo(typeof(T));

        public FromBinderNonGeneric BindInterfacesAndSelfTo(Type type)
        {
            var info = NewBinding(type.GetInterfaces().Concat(new[] { type }).ToArray());
            info.ConcreteType = type;
            return new FromBinderNonGeneric(this, info);
        }

        public IdScopeConcreteIdArgConditionCopyNonLazyBinder BindInstance<TContract>(TContract instance)
        {
            var info = NewBinding(typeof(TContract));
            SetInstance(info, instance);
            return new IdScopeConcreteIdArgConditionCopyNonLazyBinder(this, info);
        }

        public void BindInstances(params object[] instances)
        {
            foreach (var instance in instances)
            {
                var info = NewBinding(instance.GetType());
                SetInstance(info, instance);
            }
        }

        public bool Unbind<TContract>(object identifier = null)
        {
            lock (gate)
            {
                return bindings.RemoveAll(b => b.ContractTypes.Contains(typeof(TContract)) && Equals(b.Identifier, identifier)) > 0;
            }
        }

        public bool HasBinding<TContract>(object identifier = null) => HasBinding(typeof(TContract), identifier);

        public bool HasBinding(Type contractType, object identifier = null)
            => FindBindings(contractType, identifier, null, true).Count > 0;

        public bool HasBindingId(Type contractType, object identifier) => HasBinding(contractType, identifier);

        internal BindInfo NewBinding(params Type[] contractTypes)
        {
            var info = new BindInfo();
            info.ContractTypes.AddRange(contractTypes);
            lock (gate) bindings.Add(info);
            return info;
        }

        internal void SetInstance(BindInfo info, object instance)
        {
            info.IsInstance = true;
            info.Instance = instance;
            info.Creator = (c, ctx, args) => instance;
            if (instance != null) QueueForInject(instance);
        }

        /// <summary>Injects the object when the roots are resolved, or earlier when something resolves it first.</summary>
        public void QueueForInject(object instance)
        {
            if (instance == null) return;
            lock (gate)
            {
                if (rootsResolved)
                {
                    // Late queue: inject at once.
                }
                else
                {
                    injectQueue.Add(instance);
                    return;
                }
            }
            Inject(instance);
        }

        /// <summary>Creates the NonLazy bindings and injects every queued object (called once installation is over).</summary>
        public void ResolveRoots()
        {
            List<object> queue;
            lock (gate)
            {
                rootsResolved = true;
                queue = injectQueue.ToList();
                injectQueue.Clear();
            }
            foreach (var instance in queue) Inject(instance);

            List<BindInfo> nonLazy;
            lock (gate) nonLazy = bindings.Where(b => b.NonLazy).ToList();
            foreach (var info in nonLazy)
            {
                GetInstance(info, new InjectContext(this, info.ContractTypes.FirstOrDefault(), info.Identifier));
            }
        }

        public void FlushInjectQueue()
        {
            List<object> queue;
            lock (gate)
            {
                queue = injectQueue.ToList();
                injectQueue.Clear();
            }
            foreach (var instance in queue) Inject(instance);
        }

        // ---- Resolving ----

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));

        public object Resolve(Type contractType) => ResolveCore(new InjectContext(this, contractType));

        public TContract ResolveId<TContract>(object identifier) => (TContract)ResolveCore(new InjectContext(this, typeof(TContract), identifier));

        public object ResolveId(Type contractType, object identifier) => ResolveCore(new InjectContext(this, contractType, identifier));

        public TContract TryResolve<TContract>() where TContract : class => (TContract)TryResolve(typeof(TContract));

        public object TryResolve(Type contractType) => ResolveCore(new InjectContext(this, contractType, null, true));

        public TContract TryResolveId<TContract>(object identifier) where TContract : class
            => (TContract)ResolveCore(new InjectContext(this, typeof(TContract), identifier, true));

        public List<TContract> ResolveAll<TContract>() => ResolveAll(typeof(TContract)).Cast<TContract>().ToList();

        public IList ResolveAll(Type contractType) => ResolveAllCore(new InjectContext(this, contractType, null, true));

        public object Resolve(InjectContext context) => ResolveCore(context);

        /// <summary>Finds the one binding for the contract (here, then in the parents) and gets its object.</summary>
        object ResolveCore(InjectContext context)
        {
            var type = context.MemberType;
            if (type == typeof(DiContainer)) return this;

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(LazyInject<>))
            {
                return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { this, new InjectContext(this, type.GetGenericArguments()[0], context.Identifier, context.Optional) }, null);
            }

            var found = FindBindings(type, context.Identifier, context, true);
            if (found.Count == 0)
            {
                var elementType = GetCollectionElementType(type);
                if (elementType != null)
                {
                    var all = ResolveAllCore(new InjectContext(this, elementType, context.Identifier, true) { ObjectType = context.ObjectType });
                    return ToCollection(type, elementType, all);
                }
                if (context.Optional) return type.IsValueType ? Activator.CreateInstance(type) : null;
                throw new ZenjectException("Unable to resolve '" + Describe(type, context.Identifier) + "'"
                                           + (context.ObjectType != null ? " while building object with type '" + context.ObjectType.Name + "'" : "")
                                           + ". Nothing is bound to it.");
            }
            if (found.Count > 1)
            {
                throw new ZenjectException("Found multiple matches when only one was expected for type '" + Describe(type, context.Identifier) + "'"
                                           + (context.ObjectType != null ? " while building object with type '" + context.ObjectType.Name + "'" : ""));
            }
            var (owner, info) = found[0];
            return owner.GetInstance(info, context);
        }

        IList ResolveAllCore(InjectContext context)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(context.MemberType));
            foreach (var (owner, info) in FindBindings(context.MemberType, context.Identifier, context, false))
            {
                list.Add(owner.GetInstance(info, context));
            }
            return list;
        }

        /// <summary>Bindings of this container first; the parents are searched only when this one has none (or always, for all=false... all of them).</summary>
        List<(DiContainer, BindInfo)> FindBindings(Type contractType, object identifier, InjectContext context, bool firstLevelOnly)
        {
            var result = new List<(DiContainer, BindInfo)>();
            var source = context?.SourceType ?? InjectSources.Any;
            var start = source == InjectSources.Parent || source == InjectSources.AnyParent ? parentContainer : this;
            for (var c = start; c != null; c = c.parentContainer)
            {
                List<BindInfo> local;
                lock (c.gate)
                {
                    local = c.bindings.Where(b => b.ContractTypes.Contains(contractType) && Equals(b.Identifier, identifier)
                                                  && (b.Condition == null || context == null || b.Condition(context))).ToList();
                }
                foreach (var b in local) result.Add((c, b));
                if (firstLevelOnly && result.Count > 0) break;
                if (source == InjectSources.Local || source == InjectSources.Parent) break;
            }
            return result;
        }

        /// <summary>Gets the object of a binding, honouring its scope.</summary>
        internal object GetInstance(BindInfo info, InjectContext context, IEnumerable<object> extraArgs = null)
        {
            if (info.IsInstance)
            {
                if (info.Instance != null) EnsureInjected(info.Instance);
                return info.Instance;
            }
            if (info.Scope == ScopeTypes.Singleton || info.IsCached)
            {
                lock (info.Gate)
                {
                    if (info.HasCachedValue) return info.CachedValue;
                }
                object value;
                var concrete = info.EffectiveConcreteType;
                var shareByType = info.Scope == ScopeTypes.Singleton && info.Creator == null && concrete != null;
                if (shareByType)
                {
                    lock (gate)
                    {
                        singletons.TryGetValue(concrete, out value);
                    }
                    if (value == null)
                    {
                        var args = new List<object>(info.Arguments);
                        if (extraArgs != null) args.AddRange(extraArgs);
                        if (concrete.IsAbstract || concrete.IsInterface || typeof(UnityEngine.Object).IsAssignableFrom(concrete))
                        {
                            value = Create(info, context, extraArgs);
                            lock (gate) singletons[concrete] = value;
                        }
                        else
                        {
                            // As in Zenject, the single instance is shared as soon as it is constructed, before its [Inject] fields,
                            // properties and methods are filled, so those members may refer back to it (field-injection cycles).
                            value = Construct(concrete, args);
                            lock (gate) singletons[concrete] = value;
                            lock (info.Gate)
                            {
                                info.CachedValue = value;
                                info.HasCachedValue = true;
                            }
                            InjectCore(value, args);
                        }
                    }
                }
                else
                {
                    value = Create(info, context, extraArgs);
                }
                lock (info.Gate)
                {
                    if (!info.HasCachedValue)
                    {
                        info.CachedValue = value;
                        info.HasCachedValue = true;
                    }
                    return info.CachedValue;
                }
            }
            return Create(info, context, extraArgs);
        }

        object Create(BindInfo info, InjectContext context, IEnumerable<object> extraArgs)
        {
            var args = new List<object>(info.Arguments);
            if (extraArgs != null) args.AddRange(extraArgs);
            if (info.Creator != null) return info.Creator(this, context, args);
            return Instantiate(info.EffectiveConcreteType, args);
        }

        // ---- Creating and injecting ----

        public T Instantiate<T>() => (T)Instantiate(typeof(T), Array.Empty<object>());

        public T Instantiate<T>(IEnumerable<object> extraArgs) => (T)Instantiate(typeof(T), extraArgs);

        public object Instantiate(Type concreteType) => Instantiate(concreteType, Array.Empty<object>());

        /// <summary>Builds the type with its constructor's dependencies (extra arguments first, by type), then injects it.</summary>
        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs)
        {
            if (concreteType == null) throw new ZenjectException("No type to instantiate.");
            if (concreteType.IsAbstract || concreteType.IsInterface)
            {
                throw new ZenjectException("Cannot instantiate abstract type '" + concreteType.Name + "': bind it to a concrete type.");
            }
            var special = InstantiateSpecial(concreteType, extraArgs);
            if (special != null) return special;

            var args = extraArgs?.ToList() ?? new List<object>();
            var instance = Construct(concreteType, args);
            InjectCore(instance, args);
            return instance;
        }

        /// <summary>Calls the constructor with its resolved dependencies; the [Inject] members are filled afterwards.</summary>
        object Construct(Type concreteType, List<object> args)
        {
            var ctor = ChooseConstructor(concreteType);
            object instance;
            if (ctor == null)
            {
                instance = concreteType.IsValueType ? Activator.CreateInstance(concreteType) : RuntimeHelpers.GetUninitializedObject(concreteType);
            }
            else
            {
                var parameters = ctor.GetParameters();
                var values = new object[parameters.Length];
                for (var i = 0; i < parameters.Length; i++)
                {
                    values[i] = ResolveMember(parameters[i].ParameterType, parameters[i].GetCustomAttribute<InjectAttributeBase>(),
                        parameters[i].HasDefaultValue, parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null, args, concreteType, parameters[i].Name);
                }
                try
                {
                    instance = ctor.Invoke(values);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            return instance;
        }

        static ConstructorInfo ChooseConstructor(Type type)
        {
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var marked = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttributeBase), true));
            if (marked != null) return marked;
            var visible = ctors.Where(c => !c.IsPrivate).ToArray();
            if (visible.Length == 0) visible = ctors;
            if (visible.Length == 0) return null;
            return visible.OrderBy(c => c.GetParameters().Length).First();
        }

        public void Inject(object injectable) => Inject(injectable, Array.Empty<object>());

        /// <summary>Fills the [Inject] fields and properties, then calls the [Inject] methods, base class first.</summary>
        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            if (injectable == null) return;
            lock (gate)
            {
                injectQueue.Remove(injectable);
            }
            InjectCore(injectable, extraArgs?.ToList() ?? new List<object>());
        }

        internal void EnsureInjected(object instance)
        {
            bool queued;
            lock (gate)
            {
                queued = injectQueue.Remove(instance);
            }
            if (queued) InjectCore(instance, new List<object>());
            else parentContainer?.EnsureInjected(instance);
        }

        void InjectCore(object instance, List<object> args)
        {
            lock (gate)
            {
                // Each object is injected at most once per container here; Zenject's Inject fills
                // the members and calls the [Inject] methods again on every call.
                if (!injected.Add(instance)) return;
            }
            var hierarchy = new List<Type>();
            for (var t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType) hierarchy.Insert(0, t);

            foreach (var t in hierarchy)
            {
                foreach (var field in t.GetFields(MemberFlags))
                {
                    var attr = field.GetCustomAttribute<InjectAttributeBase>(true);
                    if (attr == null) continue;
                    var value = ResolveMember(field.FieldType, attr, false, null, args, t, field.Name);
                    if (value != null || attr.Optional == false) field.SetValue(instance, value);
                }
                foreach (var property in t.GetProperties(MemberFlags))
                {
                    var attr = property.GetCustomAttribute<InjectAttributeBase>(true);
                    if (attr == null) continue;
                    var value = ResolveMember(property.PropertyType, attr, false, null, args, t, property.Name);
                    if (value == null && attr.Optional) continue;
                    var setter = property.GetSetMethod(true);
                    if (setter != null)
                    {
                        setter.Invoke(instance, new[] { value });
                    }
                    else
                    {
                        var backing = t.GetField("<" + property.Name + ">k__BackingField", MemberFlags);
                        backing?.SetValue(instance, value);
                    }
                }
            }
            foreach (var t in hierarchy)
            {
                foreach (var method in t.GetMethods(MemberFlags))
                {
                    if (!method.IsDefined(typeof(InjectAttributeBase), true)) continue;
                    var parameters = method.GetParameters();
                    var values = new object[parameters.Length];
                    for (var i = 0; i < parameters.Length; i++)
                    {
                        values[i] = ResolveMember(parameters[i].ParameterType, parameters[i].GetCustomAttribute<InjectAttributeBase>(),
                            parameters[i].HasDefaultValue, parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null, args, t, parameters[i].Name);
                    }
                    try
                    {
                        var result = method.Invoke(instance, values);
                        // Zenject discards what an [Inject] method returns; here a Task that
                        // faults has its exception written to standard error.
                        ForgetAsyncResult(result);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
        }

        static void ForgetAsyncResult(object result)
        {
            if (result is System.Threading.Tasks.Task task)
            {
                task.ContinueWith(t => Console.Error.WriteLine(t.Exception), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        object ResolveMember(Type type, InjectAttributeBase attr, bool hasDefault, object defaultValue, List<object> args, Type ownerType, string memberName)
        {
            for (var i = 0; i < args.Count; i++)
            {
                var arg = args[i];
                if (arg != null && type.IsInstanceOfType(arg))
                {
                    args.RemoveAt(i);
                    return arg;
                }
            }
            var context = new InjectContext(this, type, attr?.Id, (attr?.Optional ?? false) || hasDefault)
            {
                ObjectType = ownerType,
                MemberName = memberName,
                SourceType = attr?.Source ?? InjectSources.Any,
            };
            var value = ResolveCore(context);
            if (value == null && hasDefault) return defaultValue;
            return value;
        }

        static Type GetCollectionElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (!type.IsGenericType) return null;
            var def = type.GetGenericTypeDefinition();
            if (def == typeof(List<>) || def == typeof(IList<>) || def == typeof(IEnumerable<>) || def == typeof(IReadOnlyList<>)
                || def == typeof(ICollection<>) || def == typeof(IReadOnlyCollection<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        static object ToCollection(Type type, Type elementType, IList items)
        {
            if (!type.IsArray) return items;
            var array = Array.CreateInstance(elementType, items.Count);
            items.CopyTo(array, 0);
            return array;
        }

        static string Describe(Type type, object identifier) => identifier == null ? type.FullName : type.FullName + "' with ID '" + identifier;

        // Unity objects (components, scriptable objects) are made by the engine part; null for plain types.
        partial void InstantiateSpecialCore(Type concreteType, IEnumerable<object> extraArgs, ref object result);

        object InstantiateSpecial(Type concreteType, IEnumerable<object> extraArgs)
        {
            object result = null;
            InstantiateSpecialCore(concreteType, extraArgs, ref result);
            return result;
        }
    }
}
