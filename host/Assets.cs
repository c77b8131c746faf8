// Plays the part of the game's data assets: Unity would deserialize the ScriptableObject .asset files;
// here they are read from the JSON files under <output>/Resources (src/Resources), and every item gets
// an inactive item prefab (ItemObjectView, Rigidbody, BoxCollider, tag "Item") under Engine.PrefabRoot.
namespace Host
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Fennolix.BuildSystem;
    using Fennolix.CraftSystem;
    using Fennolix.InventorySystem;
    using Fennolix.SavingSystem;
    using Fennolix.TutorialSystem;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Serialization;
    using UnityEngine;
    using CraftTab = Fennolix.CraftSystem.CraftPanelModel.CraftTab;
    using Object = UnityEngine.Object;

    public static class Assets
    {
        /// <summary>
        /// A single serializer shared by Read, the build entries and the tutorial list; its
        /// UnityFields resolver maps JSON onto fields by Unity's serialization rule instead of
        /// Json.NET's public-member default.
        /// </summary>
        private static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new UnityFields() });
        /// <summary>
        /// One recipe catalogue per CraftTab value, filled by Load; before the first Load, Recipes
        /// throws KeyNotFoundException for any tab.
        /// </summary>
        private static readonly Dictionary<CraftTab, CraftBlueprintsScriptableObject> RecipeLists = new Dictionary<CraftTab, CraftBlueprintsScriptableObject>();
        /// <summary>
        /// Item lookup by Id, rebuilt by Register on each Load; it backs GetItem, ItemPrefab and
        /// Check.
        /// </summary>
        private static readonly Dictionary<int, Item> ById = new Dictionary<int, Item>();
        /// <summary>
        /// The prefab root that the current items were made under; Unity's overloaded equality
        /// makes a destroyed root compare equal to null, so Load runs again after the root is gone.
        /// </summary>
        private static GameObject loadedFor;

        /// <summary>
        /// Every relative path given to Parse and Read resolves under this folder beside the
        /// running program.
        /// </summary>
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static ResourcesItemsScriptableObject Resources { get; private set; }
        public static ConsumablesItemsScriptableObject Consumables { get; private set; }
        public static ImplementsItemsScriptableObject Implements { get; private set; }
        public static ConstructionsItemsScriptableObject Constructions { get; private set; }
        public static DevicesItemsScriptableObject Devices { get; private set; }
        public static BuildsScriptableObject Builds { get; private set; }
        public static List<TutorialModel.TutorialTask> TutorialTasks { get; private set; }

        /// <summary>All items, in the order InventoryPanelView concatenates the catalogues.</summary>
        public static IEnumerable<Item> Items => Resources.Items.Cast<Item>().Concat(Consumables.Items).Concat(Implements.Items)
            .Concat(Constructions.Items).Concat(Devices.Items);

        /// <summary>
        /// After Load, every CraftTab value has an entry, because Load reads one file per enum
        /// value.
        /// </summary>
        public static CraftBlueprintsScriptableObject Recipes(CraftTab tab) => RecipeLists[tab];

        /// <summary>
        /// Returns null for an unknown id rather than throwing; callers that need a prefab use
        /// ItemPrefab instead.
        /// </summary>
        public static Item GetItem(int id) => ById.TryGetValue(id, out var item) ? item : null;

        /// <summary>
        /// Throws ArgumentException both for an unknown id and for an item that has no prefab yet,
        /// for example before Load has run.
        /// </summary>
        public static ItemObjectView ItemPrefab(int id) => GetItem(id)?.ItemObject ?? throw new ArgumentException("no item " + id);

        /// <summary>
        /// Reads every file and makes the item prefabs; does nothing when already loaded since the
        /// last Engine.Reset (which destroys the prefab root). Fill Engine.LayerNames first: the
        /// build entries' masks are made from layer names.
        /// </summary>
        public static void Load()
        {
            // Load is skipped only while the same live root still exists; a new or destroyed root
            // leads to a full reload.
            if (loadedFor != null && loadedFor == Engine.PrefabRoot)
            {
                return;
            }

            // Each catalogue is populated into a fresh ScriptableObject, so a reload replaces the
            // catalogues and does not merge into them; a missing file makes File.ReadAllText
            // throw.
            Resources = Read<ResourcesItemsScriptableObject>("Items/Resources.json");
            Consumables = Read<ConsumablesItemsScriptableObject>("Items/Consumables.json");
            Implements = Read<ImplementsItemsScriptableObject>("Items/Implements.json");
            Constructions = Read<ConstructionsItemsScriptableObject>("Items/Constructions.json");
            Devices = Read<DevicesItemsScriptableObject>("Items/Devices.json");
            // The file name is the enum name: a tab named Smelter reads Craft/Smelter.json.
            foreach (CraftTab tab in Enum.GetValues(typeof(CraftTab)))
            {
                RecipeLists[tab] = Read<CraftBlueprintsScriptableObject>("Craft/" + tab + ".json");
            }

            // Build entries are not read through Read because UnityFields never reads a LayerMask;
            // the mask is built from each entry's "Layers" name array instead, so an entry without
            // "Layers" gets mask 0.
            Builds = ScriptableObject.CreateInstance<BuildsScriptableObject>();
            Builds.BuildObjects = Parse("Builds.json")["BuildObjects"].Select(e =>
            {
                var build = e.ToObject<BuildObjects>(Json);
                build.LayerMask = LayerMask.GetMask((e["Layers"] ?? new JArray()).Select(n => (string)n).ToArray());
                return build;
            }).ToList();
            TutorialTasks = Parse("Tutorial.json").ToObject<List<TutorialModel.TutorialTask>>(Json);

            // Clearing first matters: on a reload, Dictionary.Add in Register would otherwise
            // throw on ids that are already present.
            ById.Clear();
            // Register in the same catalogue order as Items.
            Register(Resources.Items, Item.ItemType.Resource);
            Register(Consumables.Items, Item.ItemType.Consumable);
            Register(Implements.Items, Item.ItemType.Implement);
            Register(Constructions.Items, Item.ItemType.Construction);
            Register(Devices.Items, Item.ItemType.Device);
            // Validation runs before any GameObject is created, so bad data throws without leaving
            // partial prefabs under the root.
            Check();

            foreach (var item in Items)
            {
                // Each item gets its own template, parented under the current prefab root.
                var go = new GameObject(PrefabName(item.Name));
                go.transform.parent = Engine.PrefabRoot.transform;
                go.tag = ItemObjectView.Tag;
                go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
                go.AddComponent<Rigidbody>();
                var view = go.AddComponent<ItemObjectView>();
                view.ItemId = item.Id;
                // Templates carry an empty UniqueCode and the catalogue durability set by
                // Register.
                view.UniqueCode = string.Empty;
                view.Durability = item.Durability;
                // The back-reference from item to view is what ItemPrefab returns.
                item.ItemObject = view;
            }

            // Recorded only at the end, so if any earlier step throws, the next call retries the
            // whole load.
            loadedFor = Engine.PrefabRoot;
        }

        /// <summary>
        /// Points every empty ScriptableObject field (and TutorialView's task list) of the scene
        /// components under the roots at the loaded assets, as the inspector references would.
        /// Craft panel recipe fields are told apart by name (_blueprintSmelter... -> Smelter).
        /// </summary>
        public static void Fill(IEnumerable<GameObject> roots)
        {
            Load();
            // Keyed by runtime type; the six assets have distinct types, so ToDictionary cannot
            // hit a duplicate key.
            var byType = new Object[] { Resources, Consumables, Implements, Constructions, Devices, Builds }.ToDictionary(o => o.GetType());
            // GetComponentsInChildren(true) includes inactive objects, so disabled scene parts are
            // wired as well.
            foreach (var component in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)))
            {
                // The same field rule the JSON reader uses, which means private [SerializeField]
                // fields are candidates too.
                foreach (var field in UnityFields.Fields(component.GetType()))
                {
                    var current = field.GetValue(component);
                    object value = null;
                    if (field.FieldType == typeof(CraftBlueprintsScriptableObject))
                    {
                        // Example: a field named _blueprintBuilding becomes
                        // "_blueprintconstructions" and matches a tab whose lowercased name is
                        // contained in it; if several tabs match, the first one the dictionary
                        // yields wins.
                        var name = field.Name.ToLowerInvariant().Replace("building", "constructions");
                        value = RecipeLists.Where(p => name.Contains(p.Key.ToString().ToLowerInvariant())).Select(p => p.Value).FirstOrDefault();
                    }
                    else if (field.FieldType == typeof(List<TutorialModel.TutorialTask>))
                    {
                        // A list that already holds tasks is left alone (value null); a null or
                        // empty list gets TutorialTasks. Setting current to null lets the check
                        // below also replace an empty list that is not null.
                        value = (current as List<TutorialModel.TutorialTask>)?.Count > 0 ? null : TutorialTasks;
                        current = null;
                    }
                    else
                    {
                        // A field type with no matching asset leaves value null, so the field is
                        // not touched.
                        byType.TryGetValue(field.FieldType, out var asset);
                        value = asset;
                    }

                    // The Unity-null test also treats a destroyed or missing object reference as
                    // empty; fields that already point at a live object are never overwritten.
                    if (value != null && (current == null || (current is Object o && o == null)))
                    {
                        field.SetValue(component, value);
                    }
                }
            }
        }

        private static JToken Parse(string file) => JToken.Parse(File.ReadAllText(Path.Combine(Root, file)));

        private static T Read<T>(string file) where T : ScriptableObject
        {
            // ScriptableObjects have to be made with CreateInstance, so the serializer fills an
            // existing instance instead of constructing one.
            var asset = ScriptableObject.CreateInstance<T>();
            using (var reader = new JTokenReader(Parse(file)))
            {
                Json.Populate(reader, asset);
            }

            return asset;
        }

        // The catalogue gives the type; items without wear carry InventoryCell.EmptyDurability.
        private static void Register<T>(List<T> items, Item.ItemType type) where T : Item
        {
            foreach (var item in items)
            {
                // Type always comes from the catalogue the item was listed in, whatever the JSON
                // says.
                item.Type = type;
                if (type != Item.ItemType.Implement)
                {
                    item.Durability = InventoryCell.EmptyDurability;
                }

                // An id that repeats, within one catalogue or across catalogues, makes Add throw
                // ArgumentException and aborts Load.
                ById.Add(item.Id, item);
            }
        }

        // Every id the data names must be an item, and the tutorial must hold tasks.
        private static void Check()
        {
            // Collects every ingredient and result id of every recipe, every build entry's ItemId,
            // and a fixed set of ids that must also exist.
            var ids = RecipeLists.Values.SelectMany(r => r.Recipes).SelectMany(r => r.RecipeItems.Append(r.ResultItem)).Select(i => i.ItemdId)
                .Concat(Builds.BuildObjects.Select(b => b.ItemId)).Concat(new[] { 0, 1, 2, 3, 4, 5, 44 });
            // Example: if two recipes both use an unknown id 99, missing is [99] and the message
            // reads "unknown item ids 99 or no tutorial tasks".
            var missing = ids.Where(id => !ById.ContainsKey(id)).Distinct().ToList();
            if (missing.Count > 0 || TutorialTasks.Count == 0)
            {
                throw new InvalidDataException("Resources: unknown item ids " + string.Join(", ", missing) + " or no tutorial tasks");
            }
        }

        // "#WOODEN_LOG" -> "WoodenLog".
        private static string PrefabName(string key) => string.Concat((key ?? "Item").TrimStart('#').ToLowerInvariant()
            .Split('_', StringSplitOptions.RemoveEmptyEntries).Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1)));

        /// <summary>Unity's serialization rule: instance fields that are public or [SerializeField], not
        /// [NonSerialized] or delegates; asset references (UnityEngine.Object fields) and LayerMask are
        /// never read from JSON.</summary>
        private sealed class UnityFields : DefaultContractResolver
        {
            /// <summary>
            /// Walks from the given type up through its bases, stopping before object or
            /// UnityEngine.Object; DeclaredOnly makes sure each field is yielded once, by the type
            /// that declares it, derived types first.
            /// </summary>
            public static IEnumerable<FieldInfo> Fields(Type type)
            {
                for (; type != null && type != typeof(object) && type != typeof(Object); type = type.BaseType)
                {
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            yield return f;
                        }
                    }
                }
            }

            /// <summary>
            /// Json.NET sees only the fields that are also plain data: object references and
            /// LayerMask are left for Fill and Load to set.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                Fields(type).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(LayerMask)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
            {
                var property = base.CreateProperty(member, serialization);
                // Forces read and write access so non-public [SerializeField] fields are populated
                // as well as public ones.
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }
}
