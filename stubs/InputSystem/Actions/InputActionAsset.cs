// Stand-in for Unity's UnityEngine.InputSystem.InputActionAsset (Input System): a set of action maps, read from the .inputactions JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        public const string Extension = "inputactions";

        private readonly List<InputActionMap> m_ActionMaps = new List<InputActionMap>();
        private readonly List<InputControlScheme> m_ControlSchemes = new List<InputControlScheme>();

        public bool enabled
        {
            get
            {
                foreach (InputActionMap m in m_ActionMaps)
                {
                    if (m.enabled)
                        return true;
                }
                return false;
            }
        }

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(m_ActionMaps.ToArray());

        public ReadOnlyArray<InputControlScheme> controlSchemes => new ReadOnlyArray<InputControlScheme>(m_ControlSchemes.ToArray());

        /// <summary>
        /// Setting this here only stores the value; in Unity the mask limits which bindings of
        /// every map in the asset are used.
        /// </summary>
        public InputBinding? bindingMask { get; set; }

        /// <summary>
        /// Only stored here; in Unity this limits the asset's actions to the listed devices.
        /// </summary>
        public ReadOnlyArray<InputDevice>? devices { get; set; }

        public IEnumerable<InputBinding> bindings
        {
            get
            {
                foreach (InputActionMap m in m_ActionMaps)
                {
                    foreach (InputBinding b in m.bindings)
                        yield return b;
                }
            }
        }

        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);

        internal void AddActionMapInternal(InputActionMap map)
        {
            if (FindActionMap(map.name) != null)
                throw new InvalidOperationException($"Cannot add action map with duplicate name '{map.name}' to asset '{name}'");
            map.asset = this;
            m_ActionMaps.Add(map);
        }

        /// <summary>Reads action maps, actions, bindings and control schemes from .inputactions JSON.</summary>
        public static InputActionAsset FromJson(string json)
        {
            InputActionAsset asset = CreateInstance<InputActionAsset>();
            asset.LoadFromJson(json);
            return asset;
        }

        public void LoadFromJson(string json)
        {
            if (json == null)
                throw new ArgumentNullException(nameof(json));
            m_ActionMaps.Clear();
            m_ControlSchemes.Clear();
            using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            JsonElement root = doc.RootElement;
            if (root.TryGetProperty("name", out JsonElement n))
                name = n.GetString();
            if (root.TryGetProperty("maps", out JsonElement maps))
            {
                foreach (JsonElement m in maps.EnumerateArray())
                {
                    var map = new InputActionMap(Str(m, "name"));
                    if (Guid.TryParse(Str(m, "id"), out Guid mapId))
                        map.id = mapId;
                    if (m.TryGetProperty("actions", out JsonElement actions))
                    {
                        foreach (JsonElement a in actions.EnumerateArray())
                        {
                            Enum.TryParse(Str(a, "type") ?? "Value", true, out InputActionType type);
                            var action = new InputAction(Str(a, "name"), type, null, Str(a, "interactions"), Str(a, "processors"), Str(a, "expectedControlType"));
                            if (Guid.TryParse(Str(a, "id"), out Guid actionId))
                                action.id = actionId;
                            map.AddActionInternal(action);
                        }
                    }
                    if (m.TryGetProperty("bindings", out JsonElement bindings))
                    {
                        foreach (JsonElement b in bindings.EnumerateArray())
                        {
                            // A binding whose action field names no action in this map is dropped
                            // here, whereas Unity keeps it in the map's binding list.
                            InputAction target = map.FindAction(Str(b, "action") ?? string.Empty);
                            if (target == null)
                                continue;
                            var binding = new InputBinding(Str(b, "path"), target.name, Str(b, "groups"), Str(b, "processors"), Str(b, "interactions"), Str(b, "name"))
                            {
                                isComposite = b.TryGetProperty("isComposite", out JsonElement c) && c.ValueKind == JsonValueKind.True,
                                isPartOfComposite = b.TryGetProperty("isPartOfComposite", out JsonElement pc) && pc.ValueKind == JsonValueKind.True
                            };
                            target.bindingList.Add(binding);
                        }
                    }
                    AddActionMapInternal(map);
                }
            }
            if (root.TryGetProperty("controlSchemes", out JsonElement schemes))
            {
                foreach (JsonElement s in schemes.EnumerateArray())
                    m_ControlSchemes.Add(new InputControlScheme(Str(s, "name"), Str(s, "bindingGroup")));
            }
        }

        private static string Str(JsonElement e, string property)
        {
            return e.TryGetProperty(property, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            if (nameOrId == null)
                throw new ArgumentNullException(nameof(nameOrId));
            string key = nameOrId.Trim('{', '}');
            foreach (InputActionMap m in m_ActionMaps)
            {
                if (string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase) || m.id.ToString() == key)
                    return m;
            }
            if (throwIfNotFound)
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{this}'", nameof(nameOrId));
            return null;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null)
                throw new ArgumentNullException(nameof(actionNameOrId));
            int slash = actionNameOrId.IndexOf('/');
            if (slash > 0)
            {
                InputActionMap map = FindActionMap(actionNameOrId.Substring(0, slash));
                InputAction found = map?.FindAction(actionNameOrId.Substring(slash + 1));
                if (found != null)
                    return found;
            }
            else
            {
                foreach (InputActionMap m in m_ActionMaps)
                {
                    InputAction found = m.FindAction(actionNameOrId);
                    if (found != null)
                        return found;
                }
            }
            if (throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            return null;
        }

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            int offset = 0;
            foreach (InputActionMap m in m_ActionMaps)
            {
                int i = m.FindBinding(mask, out action);
                if (i >= 0)
                    return offset + i;
                foreach (InputBinding unused in m.bindings)
                    offset++;
            }
            action = null;
            return -1;
        }

        public bool Contains(InputAction action) => action?.actionMap != null && action.actionMap.asset == this;

        public void Enable()
        {
            foreach (InputActionMap m in m_ActionMaps)
                m.Enable();
        }

        public void Disable()
        {
            foreach (InputActionMap m in m_ActionMaps)
                m.Disable();
        }

        public IEnumerator<InputAction> GetEnumerator()
        {
            foreach (InputActionMap m in m_ActionMaps)
            {
                foreach (InputAction a in m)
                    yield return a;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
