// Plays the part of the game's prefab assets: each prefab is an inactive template under
// Engine.PrefabRoot (placeholder art: plain materials, no meshes), and every scene component's
// prefab field is pointed at its template, as the inspector would have it.
namespace Host
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fennolix.BuildSystem;
    using Fennolix.CraftSystem;
    using Fennolix.Environment.Animals;
    using Fennolix.Environment.CampData;
    using Fennolix.Environment.Common;
    using Fennolix.Environment.DepositData;
    using Fennolix.Environment.FishData;
    using Fennolix.Environment.ForestData;
    using Fennolix.Environment.Monsters;
    using Fennolix.Environment.Vehicles;
    using Fennolix.Environment.WellData;
    using Fennolix.InventorySystem;
    using Fennolix.MainMenu;
    using Fennolix.TutorialSystem;
    using UnityEngine;
    using Object = UnityEngine.Object;

    public static class Prefabs
    {
        // Item ids of the drops, from src/Resources/Items.
        private const int WoodenLog = 0, Fungus = 1, Berries = 2, Stone = 3, WoodenStick = 4, Vine = 6, Coal = 7, IronOre = 8, SilverOre = 9,
            MagneticOre = 10, Leather = 16, RawFish = 20, RawMeat = 21, Cookie = 44;

        /// <summary>
        /// Template cache keyed by name, so components that share a key share one template: both
        /// inventory panels get the same "InventorySlot", and every tree gets the same
        /// "TreeContent".
        /// </summary>
        private static readonly Dictionary<string, Object> Made = new Dictionary<string, Object>();
        /// <summary>
        /// Opaque base colours for the plain placeholder materials.
        /// </summary>
        private static readonly Color Wood = new Color(0.45f, 0.3f, 0.15f), Leaf = new Color(0.2f, 0.6f, 0.2f), Rock = new Color(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Chosen by KindOf; it picks the collider, the snap points, the preview tag and the
        /// fallback layer mask in FillBuild.
        /// </summary>
        private enum Kind { Foundation, Wall, Pillar, Ceiling, Stairs, Device }

        /// <summary>
        /// Each component is matched on its type, and its prefab fields are set by name through
        /// Wiring; a field missing from one case is simply never set.
        /// </summary>
        public static void Fill(GameObject[] roots)
        {
            foreach (var c in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)))
            {
                switch (c)
                {
                    case ForestWorldLoader l:
                        Set(l, "_forestView", Once("Forest", () => Make("Forest").AddComponent<ForestView>()));
                        // The argument is the trunk height; Tree turns it into a capsule that
                        // reaches from 0.5 below the pivot up to that height.
                        Set(l, "_pine", Once("Pine", () => Tree("Pine", 9f)));
                        Set(l, "_acaciaFirst", Once("AcaciaFirst", () => Tree("AcaciaFirst", 7f)));
                        Set(l, "_acaciaSecond", Once("AcaciaSecond", () => Tree("AcaciaSecond", 6f)));
                        Set(l, "_stump", Once("Stump", () => Tree("Stump", 1.2f)));
                        Set(l, "_bush_v4", Once("Bush", Bush));
                        Set(l, "_whiteFungusView", Once("WhiteFungus", WhiteFungus));
                        // Arguments in order: hp 60, damage 10, walk speed 2.5, capsule radius
                        // 0.45, length 1.3, axis 2 (Z, lying along the body), then the drop item
                        // ids.
                        Set(l, "_pigView", Once("Pig", () => Animal<PigView>("Pig", CreatureModel.CreatureType.Pig, 60, 10, 2.5f, new Color(1f, 0.7f, 0.7f), 0.45f, 1.3f, 2, RawMeat, Leather, RawMeat, Leather)));
                        Set(l, "_duckView", Once("Duck", () => Animal<DuckView>("Duck", CreatureModel.CreatureType.Duck, 30, 5, 2f, Color.white, 0.25f, 0.7f, 2, RawMeat, RawMeat)));
                        break;
                    case DepositWorldLoader l:
                        // Once calls its factory right away, so the lambda reads this iteration's
                        // i and size: 1.5, 1.8 and 2.1 for the three variants.
                        for (var i = 1; i <= 3; i++)
                        {
                            var size = 1.2f + 0.3f * i;
                            Set(l, "_clodRockVisualType" + i, Once("ClodRock" + i, () => Static<ClodView>("ClodRock" + i, ClodView.Tag, new Vector3(size, size * 0.7f, size), Rock)
                                .With(v => Set(v, "_clodContentPrefab", Once("ClodContent", ClodContent)))));
                        }

                        break;
                    case WellWorldLoader l:
                        // A well is a device template that also gets a WellView.
                        Set(l, "_wellPrefab", Once("Well", () => Device("Well", DeviceModel.DeviceType.Well, new Vector3(2f, 1.5f, 2f), Rock).gameObject.AddComponent<WellView>()));
                        break;
                    case FishWorldLoader l:
                        Set(l, "_goldenFishView", Once("GoldenFish", () => Fish("GoldenFish", RawFish, new Color(1f, 0.8f, 0.1f))));
                        Set(l, "_amphiFishView", Once("AmphiFish", () => Fish("AmphiFish", RawFish, new Color(0.3f, 0.6f, 0.9f))));
                        break;
                    case CampWorldLoader l:
                        // These three fields receive the GameObject, not the DeviceView.
                        Set(l, "_campfireView", Once("Campfire", () => Device("Campfire", DeviceModel.DeviceType.Campfire, new Vector3(1.2f, 0.6f, 1.2f), new Color(1f, 0.4f, 0f)).gameObject));
                        Set(l, "_cauldronView", Once("Cauldron", () => Device("Cauldron", DeviceModel.DeviceType.Cauldron, new Vector3(1f, 1f, 1f), Color.black).gameObject));
                        Set(l, "_anvilView", Once("Anvil", () => Device("Anvil", DeviceModel.DeviceType.Anvil, new Vector3(1f, 0.8f, 0.5f), Rock).gameObject));
                        Set(l, "_zombieView", Once("Zombie", () => Monster("Zombie", CreatureModel.CreatureType.Zombie, 100, 10, 2.5f, new Color(0.4f, 0.6f, 0.3f))));
                        Set(l, "_skeletonView", Once("Skeleton", () => Monster("Skeleton", CreatureModel.CreatureType.Skeleton, 80, 15, 3f, new Color(0.9f, 0.9f, 0.85f))));
                        break;
                    case CreaturesInWorldLoader l:
                        // The field name and the cache key both come from the colour word, for
                        // example "_orangeSnakeView" and "OrangeSnake"; each snake also gets its
                        // own "<colour>SnakeContent".
                        foreach (var (snake, color) in new[] { ("Orange", new Color(1f, 0.5f, 0f)), ("Green", Color.green), ("Blue", Color.blue) })
                        {
                            Set(l, "_" + snake.ToLowerInvariant() + "SnakeView", Once(snake + "Snake", () => Animal<SnakeView>(snake + "Snake", CreatureModel.CreatureType.Snake, 30, 5, 2f, color, 0.15f, 1.4f, 2, Leather, RawMeat)));
                        }

                        break;
                    case CharactersScreenView v:
                        Set(v, "_characterListItemPrefab", Once("CharacterListItem", () => Ui<CharacterListItemView>("CharacterListItem")));
                        break;
                    case WorldsScreenView v:
                        Set(v, "_worldListItemPrefab", Once("WorldListItem", () => Ui<WorldListItemView>("WorldListItem")));
                        break;
                    case InventoryPanelView v:
                        // Same key as the craft panel below, so both panels share one slot
                        // template.
                        Set(v, "_inventorySlotPrefab", Once("InventorySlot", InventorySlot));
                        break;
                    case CraftPanelView v:
                        Set(v, "_inventorySlotPrefab", Once("InventorySlot", InventorySlot));
                        break;
                    case CraftTooltipView v:
                        Set(v, "_recipeListItem", Once("RecipeListItem", () => Ui<RecipeListItemView>("RecipeListItem")));
                        break;
                    case TutorialView v:
                        // The tutorial gets the cookie item's own template object, not a copy.
                        Set(v, "_cookie", Assets.ItemPrefab(Cookie).gameObject);
                        break;
                }
            }

            // Only entries that lack a prefab or a preview are completed; FillBuild then assigns
            // both of them for that entry.
            foreach (var build in Assets.Builds.BuildObjects.Where(b => b.buildPrefab == null || b.preview == null))
            {
                FillBuild(build);
            }
        }

        /// <summary>Hand clips as the animation assets hold them: the end of each calls HandView's method.</summary>
        public static void RegisterHandClips(Animator handsAnimator)
        {
            handsAnimator.AddClip("PickUp", 0.6f, "HidePickUp");
            handsAnimator.AddClip("Drink", 0.8f, "HideDrink");
            handsAnimator.AddClip("AttackUp", 0.5f, "AttackEnd");
            handsAnimator.AddClip("Hold", 0.5f, null);
            handsAnimator.AddClip("Idle", 0.5f, null);
        }

        /// <summary>
        /// Runs a setup step and hands back the same object, so the step can sit inside an
        /// expression, as with the clod content and the hoverboard sit point.
        /// </summary>
        private static T With<T>(this T obj, Action<T> action)
        {
            action(obj);
            return obj;
        }

        private static void Set(object target, string field, object value) => Wiring.Set(target, field, value);

        private static T Once<T>(string key, Func<T> make) where T : Object
        {
            // The Unity-null test also rebuilds a template that was destroyed, for example with an
            // old prefab root. The cast below throws if one key is reused for a different type.
            if (!Made.TryGetValue(key, out var made) || made == null)
            {
                Made[key] = made = make();
            }

            return (T)made;
        }

        private static int Layer(string name) => LayerMask.NameToLayer(name);

        private static GameObject Make(string name, Transform parent = null, string tag = null, int layer = 0)
        {
            var go = new GameObject(name);
            // worldPositionStays false keeps local poses exactly as given later; without a parent,
            // the template goes under the prefab root.
            go.transform.SetParent(parent ?? Engine.PrefabRoot.transform, false);
            go.tag = tag;
            go.layer = layer;
            return go;
        }

        private static Material Paint(Color color) => new Material { color = color };

        private static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger = false)
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.center = center;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>A tagged object with a box around its pivot (reaching a little below the ground) and a plain look.</summary>
        private static T Static<T>(string name, string tag, Vector3 size, Color color, Transform parent = null) where T : Component
        {
            // The box centre sits at size.y/2 − 0.25, so it spans from 0.25 below the pivot up to
            // size.y − 0.25; for the 1.6 bush that is −0.25 to 1.35.
            var go = Make(name, parent, tag);
            Box(go, size, new Vector3(0, size.y / 2 - 0.25f, 0));
            go.AddComponent<MeshRenderer>().material = Paint(color);
            return go.AddComponent<T>();
        }

        private static DeviceView Device(string name, DeviceModel.DeviceType type, Vector3 size, Color color, Transform parent = null)
        {
            var device = Static<DeviceView>(name, DeviceView.Tag, size, color, parent);
            device.Type = type;
            // The device item id is looked up from the Devices catalogue by name; it is −1 if no
            // device item maps to this type.
            device.DeviceId = DeviceItemId(type);
            return device;
        }

        /// <summary>Inactive copies of the item prefabs round the content's pivot, shown by its ShowDrop.</summary>
        private static List<ItemObjectView> Drops(GameObject parent, float radius, params int[] ids)
        {
            // The copies are spread evenly round a circle at height 0.5, offset by half a step:
            // with 2 ids the angles are π/2 and 3π/2, with 5 ids they are 36°, 108°, 180°, 252°
            // and 324°.
            return ids.Select((id, i) =>
            {
                var prefab = Assets.ItemPrefab(id);
                var item = Object.Instantiate(prefab, parent.transform);
                // The name is reset to the prefab's own name, dropping the "(Clone)" that
                // Instantiate adds.
                item.name = prefab.name;
                var angle = (i + 0.5f) * 2 * Mathf.PI / ids.Length;
                item.transform.localPosition = new Vector3(radius * Mathf.Cos(angle), 0.5f, radius * Mathf.Sin(angle));
                item.gameObject.SetActive(false);
                return item;
            }).ToList();
        }

        private static TreeContentView Content(string name, int id, int count)
        {
            var content = Make(name).AddComponent<TreeContentView>();
            // count copies of one item on a ring of radius 1.5, plus a single vine closer in at
            // radius 0.5.
            Set(content, "Drop", Drops(content.gameObject, 1.5f, Enumerable.Repeat(id, count).ToArray()));
            Set(content, "Vine", Drops(content.gameObject, 0.5f, Vine)[0]);
            return content;
        }

        private static TreeView Tree(string name, float height)
        {
            var go = Make(name, null, TreeView.Tag);
            var trunk = go.AddComponent<CapsuleCollider>();
            trunk.radius = 0.4f;
            // For a height of 9: capsule height 9.5 and centre 4.25, so it reaches from −0.5 to
            // 9.0.
            trunk.height = height + 0.5f;
            trunk.center = new Vector3(0, (height - 0.5f) / 2, 0);
            go.AddComponent<MeshRenderer>().material = Paint(Wood);
            var tree = go.AddComponent<TreeView>();
            // Every tree variant uses the same content template of five wooden logs.
            Set(tree, "_treeContentPrefab", Once("TreeContent", () => Content("TreeContent", WoodenLog, 5)));
            return tree;
        }

        private static BushView Bush()
        {
            var bush = Static<BushView>("Bush", BushView.Tag, new Vector3(1.6f, 1.6f, 1.6f), Leaf);
            bush.BerriesId = Berries;
            // The berries are a separate child object with their own red material.
            bush.Berries = Make("Berries", bush.transform);
            bush.Berries.AddComponent<MeshRenderer>().material = Paint(Color.red);
            Set(bush, "_bushContentPrefab", Once("BushContent", () => Content("BushContent", WoodenStick, 5)));
            return bush;
        }

        private static FungusView WhiteFungus()
        {
            // The white fungus is a copy of the fungus item template, so it keeps the item's
            // ItemObjectView, collider and Rigidbody; FungusView is given that same Rigidbody.
            var item = Object.Instantiate(Assets.ItemPrefab(Fungus), Engine.PrefabRoot.transform);
            item.name = "WhiteFungus";
            var fungus = item.gameObject.AddComponent<FungusView>();
            fungus.Rigidbody = item.GetComponent<Rigidbody>();
            return fungus;
        }

        private static ClodContentView ClodContent()
        {
            var content = Make("ClodContent").AddComponent<ClodContentView>();
            foreach (var (field, id, count) in new[] { ("StoneDrop", Stone, 5), ("CoalDrop", Coal, 3), ("IronOreDrop", IronOre, 3), ("SilverOreDrop", SilverOre, 3), ("MagneticOreDrop", MagneticOre, 3) })
            {
                // Stone gives five copies on the wider ring of 1.2; each ore gives three on a ring
                // of 0.6.
                Set(content, field, Drops(content.gameObject, id == Stone ? 1.2f : 0.6f, Enumerable.Repeat(id, count).ToArray()));
            }

            return content;
        }

        /// <summary>A creature's root: tag, body, collider around the pivot, look and type, as CreatureView and the playable area read them.</summary>
        private static T Creature<T>(string name, CreatureModel.CreatureType type, int hp, int damage, Color color, float radius, float length, int direction) where T : CreatureView
        {
            var go = Make(name, null, CreatureView.Tag);
            // Mass grows with length: a pig at 1.3 weighs 27, a duck at 0.7 weighs 15, and a
            // monster at 1.8 weighs 37.
            go.AddComponent<Rigidbody>().mass = 1f + length * 20f;
            var capsule = go.AddComponent<CapsuleCollider>();
            capsule.radius = radius;
            capsule.height = length;
            capsule.direction = direction;
            // The SkinnedMeshRenderer carries the colour and is also handed to the view as its
            // _meshRenderer.
            var look = go.AddComponent<SkinnedMeshRenderer>();
            look.material = Paint(color);
            var view = go.AddComponent<T>();
            view.CreatureType = type;
            view.HP = hp;
            view.Damage = damage;
            Set(view, "_meshRenderer", look);
            return view;
        }

        private static T Walker<T>(string name, CreatureModel.CreatureType type, int hp, int damage, float speed, Color color, float radius, float length, int direction) where T : CreatureView
        {
            var view = Creature<T>(name, type, hp, damage, color, radius, length, direction);
            var animator = view.gameObject.AddComponent<Animator>();
            // The attack clip fires AttackAnimationEnded when it finishes, and the IsAttack
            // transition leads into it.
            animator.AddClip("Attack", 0.7f, "AttackAnimationEnded");
            animator.AddTransition("IsAttack", "Attack");
            var animation = view.gameObject.AddComponent<AnimalAnimatorView>();
            Set(animation, "_animator", animator);
            var movement = view.gameObject.AddComponent<AnimalMovementView>();
            // The movement uses the body's Rigidbody added by Creature, and it reaches the
            // animator only through AnimalAnimatorView.
            movement.rigidbody = view.GetComponent<Rigidbody>();
            movement.walkSpeed = speed;
            Set(movement, "_animalAnimatorView", animation);
            Set(view, "_animalMovementView", movement);
            return view;
        }

        private static T Animal<T>(string name, CreatureModel.CreatureType type, int hp, int damage, float speed, Color color, float radius, float length, int direction, params int[] drops)
            where T : CreatureView
        {
            var animal = Walker<T>(name, type, hp, damage, speed, color, radius, length, direction);
            // Content is cached per creature name, so each animal kind shares one drop template;
            // _minDropCount is 1, and Drop holds one copy per id given, repeats included.
            Set(animal, "_animalContentView", Once(name + "Content", () =>
            {
                var content = Make(name + "Content").AddComponent<AnimalContentView>();
                Set(content, "_minDropCount", 1);
                Set(content, "Drop", Drops(content.gameObject, 0.6f, drops));
                return content;
            }));
            return animal;
        }

        private static MonsterView Monster(string name, CreatureModel.CreatureType type, int hp, int damage, float speed, Color color)
        {
            // Monsters stand upright (axis 1) with radius 0.4 and height 1.8.
            var monster = Walker<MonsterView>(name, type, hp, damage, speed, color, 0.4f, 1.8f, 1);
            // The key has no creature name in it, so zombies and skeletons share one content
            // template.
            Set(monster, "_monsterContentView", Once("MonsterContent", () =>
            {
                var content = Make("MonsterContent").AddComponent<MonsterContentView>();
                Set(content, "_minDropCount", 1);
                Set(content, "Drop", Enumerable.Range(0, 3).Select(i =>
                {
                    // Three small gold sacks are parented to the content at x = −1, 0 and 1, each
                    // with its own Rigidbody, and start inactive.
                    var sack = Device("SmallGoldSack", DeviceModel.DeviceType.SmallGoldSack, new Vector3(0.5f, 0.6f, 0.5f), new Color(0.9f, 0.75f, 0.2f), content.transform);
                    sack.gameObject.AddComponent<Rigidbody>();
                    sack.transform.localPosition = new Vector3(i - 1f, 0.3f, 0.5f);
                    sack.gameObject.SetActive(false);
                    return sack;
                }).ToList());
                return content;
            }));
            return monster;
        }

        private static FishView Fish(string name, int itemId, Color color)
        {
            // Fish have hp 10, no damage and a fixed swim speed of 1.5, and they lie along Z.
            var fish = Creature<FishView>(name, CreatureModel.CreatureType.Fish, 10, 0, color, 0.2f, 0.8f, 2);
            var animator = fish.gameObject.AddComponent<Animator>();
            var movement = fish.gameObject.AddComponent<FishMovementView>();
            movement.rigidbody = fish.GetComponent<Rigidbody>();
            movement.walkSpeed = 1.5f;
            Set(movement, "_animator", animator);
            var prefab = Assets.ItemPrefab(itemId);
            // The fish also carries an ItemObjectView with the id, unique code and durability
            // copied from the item template.
            var item = fish.gameObject.AddComponent<ItemObjectView>();
            item.ItemId = itemId;
            item.UniqueCode = prefab.UniqueCode;
            item.Durability = prefab.Durability;
            return fish;
        }

        private static T Ui<T>(string name) where T : MonoBehaviour
        {
            // UI templates get a RectTransform from the start, and then their own fields are wired
            // in prefab mode.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(Engine.PrefabRoot.transform, false);
            var view = go.AddComponent<T>();
            new Wiring(isPrefab: true).Wire(view);
            return view;
        }

        private static InventorySlotView InventorySlot()
        {
            var slot = Ui<InventorySlotView>("InventorySlot");
            Set(slot, "_selectedColor", new Color(1f, 0.85f, 0.3f));
            // The slot's durability bar is read back after wiring so its progress bar can be sized
            // to 60×6.
            var bar = Wiring.Get<DurabilitybarView>(slot, "_durabilityBarView");
            Wiring.Get<RectTransform>(bar, "_progressbarRectTransform").sizeDelta = new Vector2(60, 6);
            return slot;
        }

        /// <summary>
        /// Takes the first device item whose name maps to this type.
        /// </summary>
        private static int DeviceItemId(DeviceModel.DeviceType type) => Assets.Devices.Items.FirstOrDefault(i => DeviceTypeOf(i.Name) == type)?.Id ?? -1;

        private static DeviceModel.DeviceType? DeviceTypeOf(string name)
        {
            // Keys are tried in list order and the first substring hit wins, so a lowercased
            // "#campfire" passes every earlier key and maps to Campfire. A name containing both
            // "work" and "fire" maps to Workshop. It returns null if no key matches.
            var n = (name ?? string.Empty).ToLowerInvariant();
            foreach (var (key, type) in new[]
            {
                ("gold", DeviceModel.DeviceType.SmallGoldSack), ("smelt", DeviceModel.DeviceType.Smelter), ("furnace", DeviceModel.DeviceType.Smelter),
                ("well", DeviceModel.DeviceType.Well), ("anvil", DeviceModel.DeviceType.Anvil), ("hover", DeviceModel.DeviceType.Vehicle),
                ("board", DeviceModel.DeviceType.Vehicle), ("vehicle", DeviceModel.DeviceType.Vehicle), ("work", DeviceModel.DeviceType.Workshop),
                ("bench", DeviceModel.DeviceType.Workshop), ("cauldron", DeviceModel.DeviceType.Cauldron), ("fire", DeviceModel.DeviceType.Campfire),
            })
            {
                if (n.Contains(key))
                {
                    return type;
                }
            }

            return null;
        }

        private static Kind KindOf(BuildObjects build, Item device)
        {
            // A build whose ItemId belongs to a device item counts as a device, whatever its name
            // says.
            if (device != null)
            {
                return Kind.Device;
            }

            // Otherwise the lowercased name is checked for keywords, wall first: "stone_floor"
            // gives Ceiling, and a name with no keyword gives Foundation.
            var n = (build.name ?? string.Empty).ToLowerInvariant();
            return n.Contains("wall") ? Kind.Wall
                : n.Contains("pillar") || n.Contains("column") ? Kind.Pillar
                : n.Contains("ceiling") || n.Contains("floor") || n.Contains("roof") ? Kind.Ceiling
                : n.Contains("stair") ? Kind.Stairs
                : Kind.Foundation;
        }

        /// <summary>Snap point: a trigger on a snap layer whose pose is where the next piece goes.</summary>
        private static void Snap(GameObject parent, string layer, Vector3 position, float yaw, Vector3 size, Vector3 center)
        {
            // The snap object is named after its layer and placed on it; its trigger box is posed
            // relative to the parent.
            var snap = Make(layer, parent.transform, null, Layer(layer));
            snap.transform.localPosition = position;
            snap.transform.localRotation = Quaternion.Euler(0, yaw, 0);
            Box(snap, size, center, true);
        }

        /// <summary>Wall, pillar and ceiling points round a 3x3 slab whose top is at height y.</summary>
        private static void SlabSnaps(GameObject slab, float y)
        {
            for (var i = 0; i < 4; i++)
            {
                // Rotating (0, 0, 1.5) by 0°, 90°, 180° and 270° gives the four side midpoints,
                // and each wall point is turned to face its side.
                var side = Quaternion.Euler(0, 90 * i, 0) * new Vector3(0, 0, 1.5f);
                Snap(slab, "WallPosition", side + new Vector3(0, y, 0), 90 * i, new Vector3(2.6f, 2.6f, 0.3f), new Vector3(0, 1.5f, 0));
                // Rotating (1.5, y, 1.5) about the Y axis keeps the height and visits all four
                // corners at ±1.5.
                var corner = Quaternion.Euler(0, 90 * i, 0) * new Vector3(1.5f, y, 1.5f);
                Snap(slab, "PillarPosition", corner, 0, new Vector3(0.4f, 2.6f, 0.4f), new Vector3(0, 1.5f, 0));
            }
        }

        private static void FillBuild(BuildObjects build)
        {
            // This is null for every build that does not belong to a device item; KindOf depends
            // on that.
            var device = Assets.Devices.Items.FirstOrDefault(i => i.Id == build.ItemId);
            var kind = KindOf(build, device);
            // An unnamed entry is named from its kind and id, for example "Wall12".
            var name = string.IsNullOrEmpty(build.name) ? kind + build.ItemId.ToString() : build.name;
            // Size and centre of the placed piece's box, the snap tag its preview looks for, and
            // the fallback layer names.
            var (size, center, snap, mask) = kind switch
            {
                Kind.Foundation => (new Vector3(3, 1, 3), Vector3.zero, "FoundationPosition", new[] { "Terrain", "FoundationPosition" }),
                Kind.Wall => (new Vector3(3, 3, 0.2f), new Vector3(0, 1.5f, 0), "WallPosition", new[] { "WallPosition" }),
                Kind.Pillar => (new Vector3(0.3f, 3, 0.3f), new Vector3(0, 1.5f, 0), "PillarPosition", new[] { "PillarPosition" }),
                Kind.Ceiling => (new Vector3(3, 0.2f, 3), new Vector3(0, 0.1f, 0), "CeilingPosition", new[] { "CeilingPosition" }),
                Kind.Stairs => (new Vector3(1.2f, 3, 3), new Vector3(0, 1.5f, 1.5f), "StairsPosition", new[] { "StairsPosition", "Terrain" }),
                _ => (new Vector3(1.2f, 1.2f, 1.2f), new Vector3(0, 0.35f, 0), "Device", new[] { "Terrain", "Buildable" }),
            };

            // Only a mask of 0, for example from an entry without "Layers", is replaced by the
            // kind's defaults.
            if (build.LayerMask.value == 0)
            {
                build.LayerMask = LayerMask.GetMask(mask);
            }

            // Cached by name, so build entries with the same name share one prefab.
            build.buildPrefab = Once("Build" + name, () =>
            {
                var go = Make(name, null, kind == Kind.Device ? DeviceView.Tag : BuildObjects.Tag, Layer("Buildable"));
                Box(go, size, center);
                go.AddComponent<MeshRenderer>().material = Paint(Wood);
                switch (kind)
                {
                    case Kind.Foundation:
                        for (var i = 0; i < 4; i++)
                        {
                            // Neighbour foundation points lie 3 units away on each side, matching
                            // the slab width; the 2.6 trigger is a little smaller than the slab.
                            Snap(go, "FoundationPosition", Quaternion.Euler(0, 90 * i, 0) * new Vector3(0, 0, 3), 0, new Vector3(2.6f, 0.8f, 2.6f), Vector3.zero);
                        }

                        // The foundation box is 1 tall and centred on the pivot, so its top is at
                        // 0.5.
                        SlabSnaps(go, 0.5f);
                        Snap(go, "StairsPosition", new Vector3(0, 0.5f, -1.4f), 0, new Vector3(1.2f, 0.3f, 2.6f), new Vector3(0, 0.15f, 1.4f));
                        break;
                    case Kind.Wall:
                        // The wall is 3 tall; its two ceiling points lie 1.5 to either side, at
                        // its top.
                        Snap(go, "CeilingPosition", new Vector3(0, 3, 1.5f), 0, new Vector3(2.6f, 0.2f, 2.6f), Vector3.zero);
                        Snap(go, "CeilingPosition", new Vector3(0, 3, -1.5f), 0, new Vector3(2.6f, 0.2f, 2.6f), Vector3.zero);
                        break;
                    case Kind.Pillar:
                        for (var i = 0; i < 4; i++)
                        {
                            Snap(go, "CeilingPosition", Quaternion.Euler(0, 90 * i, 0) * new Vector3(1.5f, 3, 1.5f), 0, new Vector3(2.6f, 0.2f, 2.6f), Vector3.zero);
                        }

                        break;
                    case Kind.Ceiling:
                        for (var i = 0; i < 4; i++)
                        {
                            // The ceiling slab is 0.2 thick with its centre at 0.1, so its top,
                            // where SlabSnaps puts its points, is at 0.2.
                            Snap(go, "CeilingPosition", Quaternion.Euler(0, 90 * i, 0) * new Vector3(0, 0, 3), 0, new Vector3(2.6f, 0.2f, 2.6f), Vector3.zero);
                        }

                        SlabSnaps(go, 0.2f);
                        break;
                    case Kind.Device:
                        // device is not null here because KindOf returns Device only for a device
                        // item; a name with no match falls back to Workshop.
                        var type = DeviceTypeOf(device.Name) ?? DeviceModel.DeviceType.Workshop;
                        var view = go.AddComponent<DeviceView>();
                        view.Type = type;
                        view.DeviceId = device.Id;
                        if (type == DeviceModel.DeviceType.Well)
                        {
                            // A placed well starts at its local origin with a full water level.
                            go.AddComponent<WellView>().Well = new Well { Position = Vector3.zero, WaterLevel = Well.MaxWaterLevel };
                        }
                        else if (type == DeviceModel.DeviceType.Vehicle)
                        {
                            var body = go.AddComponent<Rigidbody>();
                            var hoverboard = go.AddComponent<HoverboardView>();
                            Set(hoverboard, "_rigidbody", body);
                            // The hoverboard gets the body added just above and a sit point 1 unit
                            // over its pivot.
                            Set(hoverboard, "_sitPoint", Make("SitPoint", go.transform).transform.With(t => t.localPosition = new Vector3(0, 1f, 0)));
                        }

                        break;
                }

                return go;
            });

            build.preview = Once("Preview" + name, () =>
            {
                // The preview root and its model child both go on layer 2.
                var go = Make(name + "Preview", null, null, 2);
                // The trigger is scaled to 0.9 of the placed piece, so it is a little smaller than
                // the piece it shows.
                Box(go, size * 0.9f, center, true);
                var body = go.AddComponent<Rigidbody>();
                // Kinematic without gravity, so the preview follows where it is placed instead of
                // falling.
                body.isKinematic = true;
                body.useGravity = false;
                var model = Make("Model", go.transform, null, 2).AddComponent<MeshRenderer>();
                var preview = go.AddComponent<PreviewObject>();
                // Half-transparent green and red materials; the model starts out green.
                preview.green = Paint(new Color(0f, 1f, 0f, 0.5f));
                preview.red = Paint(new Color(1f, 0f, 0f, 0.5f));
                model.material = preview.green;
                Set(preview, "_previewRenderers", new List<Renderer> { model });
                // The preview is told which snap tag to look for and whether the piece is a
                // foundation or a roof.
                preview.BuildingTag = snap;
                preview.isFoundation = kind == Kind.Foundation;
                preview.isRoof = kind == Kind.Ceiling;
                return go;
            });
        }
    }
}
