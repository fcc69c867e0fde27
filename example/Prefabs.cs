// The project's prefabs as Unity held them, built as engine assets: the seventeen characters with their
// animator, projectiles, attack areas and effects; the six consumables; the battlegrounds; the mana orb,
// item drop, floating text and minimap dots.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class Prefabs
    {
        /// <summary>The physics layers of the two sides (Unity's user layers 8 and 9).</summary>
        public const int AllyLayer = 8, EnemyLayer = 9;

        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static Material flash;

        /// <summary>The allies' second costume; its animator is named after it (CharacterLibrary.json).</summary>
        static readonly Dictionary<string, string> Costumes = new Dictionary<string, string> { ["Guard"] = "Royal",
            ["Hunter"] = "Ranger", ["Acolyte"] = "Cleric", ["Wizard"] = "Archmage", ["Rogue"] = "Assassin",
            ["Lancer"] = "Dragoon", ["Dryad"] = "Elder", ["Enchanter"] = "Sorceress" };

        public static GameObject Get(string name) => prefabs.TryGetValue(name, out var p) ? p : null;

        /// <summary>Builds every prefab; run before GameData.Load so the data's prefab names resolve.</summary>
        public static void BuildAll()
        {
            prefabs.Clear();
            flash = new Material { name = "SpriteFlash" };

            // Effects and projectiles first: the characters reference them.
            foreach (var n in new[] { "HealEffect", "EnchantEffect", "AttackBuffEffect", "DefenseBuffEffect", "MeteorImpact", "BlastSmoke" })
                Sprited(Asset(n), n);
            var arrowMaterial = new Material { name = "ArrowMaterial" };
            Sprited(Projectile("Arrow", false, 0.2f), "Arrow").sharedMaterial = arrowMaterial;
            Sprited(Projectile("MobArrow", true, 0.2f), "MobArrow");
            Sprited(Projectile("EnchantOrb", false, 0.3f), "EnchantOrb");
            Sprited(Projectile("DryadRoots", false, 0.6f), "DryadRoots");
            var fireball = Projectile("Fireball", false, 0.3f);
            Sprited(fireball, "Fireball");
            var fireballAnimator = new RuntimeAnimatorController { name = "FireballAnimator" };
            EngineHost.AddAnimatorState(fireballAnimator, "Fly", 0.5f, null);
            EngineHost.AddAnimatorState(fireballAnimator, "Blast", 0.2f, null);
            fireball.AddComponent<Animator>().runtimeAnimatorController = fireballAnimator;

            // The characters: ally ids 0-7, enemy ids 0-8 (as CharacterLibrary.json).
            Character<Guard>("Guard", true, 0);
            Character<Hunter>("Hunter", true, 1, c => { Set(c, "m_projectile", Get("Arrow")); Set(c, "m_arrowMaterial", arrowMaterial); });
            Character<Acolyte>("Acolyte", true, 2, c => { Set(c, "healEffect", Get("HealEffect")); Set(c, "targetAlly", true); });
            Character<Wizard>("Wizard", true, 3, c => { Set(c, "m_projectile", fireball); Set(c, "m_explosionRadius", 1f); });
            Character<Rogue>("Rogue", true, 4);
            Character<Lancer>("Lancer", true, 5, c => Set(c, "lanceArea", Area(c, "LanceArea", EnemyLayer, new Vector2(2f, 1.5f))));
            Character<Dryad>("Dryad", true, 6, c => Set(c, "m_projectile", Get("DryadRoots")));
            Character<Enchanter>("Enchanter", true, 7, c =>
            {
                Set(c, "m_projectile", Get("EnchantOrb"));
                Set(c, "enchantEffect", Get("EnchantEffect"));
                Set(c, "enchantArea", Area(c, "EnchantArea", AllyLayer, new Vector2(10f, 4f)));
            });
            Character<MobWarrior>("MobWarrior", false, 0);
            Character<MobArcher>("MobArcher", false, 1, c => Set(c, "m_projectile", Get("MobArrow")));
            Character<Blob>("Blob", false, 2);
            Character<Crow>("Crow", false, 3);
            Character<Egg>("Egg", false, 4);
            Character<EyeDemon>("EyeDemon", false, 5, c => Set(c, "attackArea", Area(c, "AttackArea", AllyLayer, new Vector2(2f, 1.5f))));
            Character<MobCommander>("MobCommander", false, 6, c =>
            {
                Set(c, "attackArea", Area(c, "AttackArea", AllyLayer, new Vector2(2f, 1.5f)));
                Set(c, "minionID", new[] { 0, 1, 2 });
            });
            Character<Barong>("Barong", false, 7, c =>
            {
                Set(c, "attackArea", Area(c, "AttackArea", AllyLayer, new Vector2(3f, 1.5f)));
                Set(c, "minionID", new[] { 1, 2, 3 });
            });
            Character<GorillaBarong>("GorillaBarong", false, 8, c =>
            {
                Set(c, "attackArea", Area(c, "AttackArea", AllyLayer, new Vector2(3f, 2f)));
                Set(c, "blastSmoke", Get("BlastSmoke"));
                Set(c, "minionID", new[] { 0, 3, 5 });
            });

            // The consumables, by item id (ItemLibrary.json): held over units, dropped on release.
            Consumable<ConsumeablePotion>("Potion", 0, true, "HealEffect");
            Consumable<ConsumeableMeteor>("Meteor", 1, false, "MeteorImpact");
            Consumable<ConsumeablePoison>("Poison", 2, false, null);
            Consumable<ConsumeableSlow>("Slow", 3, false, null);
            Consumable<ConsumeableAttackBuff>("AttackBuff", 4, true, "AttackBuffEffect");
            Consumable<ConsumeableDefenseBuff>("DefenseBuff", 5, true, "DefenseBuffEffect");

            // The battlegrounds the chapters name: five parallax layers.
            foreach (var n in new[] { "ForestBattleground", "TempleBattleground" })
                Layers(Add<Environtment>(Asset(n)), n);

            Sprited(Asset("BattleMana"), "Mana").gameObject.AddComponent<BattleMana>();
            Sprited(Asset("ItemDrop"), "ItemDrop").gameObject.AddComponent<BattleItemDrop>();
            Text("Text", Asset("FloatingText"));
            foreach (var n in new[] { "MinimapAlly", "MinimapEnemy" })
            {
                var dot = Asset(n);
                Rect(dot).sizeDelta = new Vector2(8f, 8f);
                Add<Image>(dot).sprite = new Sprite { name = n };
            }
        }

        static GameObject Asset(string name)
        {
            var go = EngineHost.Prefab(name);
            prefabs[name] = go;
            return go;
        }

        static SpriteRenderer Sprited(GameObject go, string sprite)
        {
            var sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = new Sprite { name = sprite };
            return sr;
        }

        /// <summary>The five parallax layers of an environment, each with a sprite named after it.</summary>
        public static void Layers(Environtment env, string sprite)
        {
            foreach (var (layer, field) in new[] { ("ForeGround", "foreGround"), ("MiddleGround", "middleGround"),
                ("BackGround1", "backGround1"), ("BackGround2", "backGround2"), ("BackGround3", "backGround3") })
                Set(env, field, Sprited(Go(layer, env.gameObject), sprite + layer).transform);
        }

        static LayerMask Mask(int layer) => new LayerMask { value = 1 << layer };

        /// <summary>A flying hit: trigger collider and body, the script hitting the side it is aimed at.</summary>
        static GameObject Projectile(string name, bool targetIsAlly, float radius)
        {
            var go = Asset(name);
            go.AddComponent<Rigidbody2D>();
            var col = go.AddComponent<CircleCollider2D>();
            col.radius = radius;
            col.isTrigger = true;
            Set(go.AddComponent<CollisionEffectTrigger>(), "m_TargetIsAlly", targetIsAlly);
            return go;
        }

        /// <summary>A melee area under the character, off until the attack turns it on: it hits the masked layer in its box.</summary>
        static CollisionEffectTrigger Area(Character owner, string name, int targetLayer, Vector2 size)
        {
            var go = Go(name, owner.gameObject);
            var box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = true;
            var area = go.AddComponent<CollisionEffectTrigger>();
            Set(area, "m_IsMelee", true);
            Set(area, "m_TargetIsAlly", targetLayer == AllyLayer);
            Set(area, "m_TargetLayer", Mask(targetLayer));
            Set(area, "m_EffectArea", size);
            go.SetActive(false);
            return area;
        }

        /// <summary>
        /// A character: the class script, the animator with the character controller, the sprite with the flash
        /// material, the collider (on at Init) and its side's layer.
        /// </summary>
        static void Character<T>(string name, bool ally, int id, Action<T> extra = null) where T : Character
        {
            var go = Asset(name);
            go.layer = ally ? AllyLayer : EnemyLayer;
            var model = Sprited(go, name);
            model.sharedMaterial = flash;
            go.AddComponent<Animator>().runtimeAnimatorController = Controller(name + "Animator");
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 1.5f);
            box.isTrigger = true;
            box.enabled = false;
            // The attack clip switches this child on midway; its script calls the character's DoAttack.
            Off(Go("AttackTrigger", go)).AddComponent<CharacterAttackTrigger>();
            var c = go.AddComponent<T>();
            c.m_CharacterID = id;
            c.isAlly = ally;
            c.targetAlly = !ally;
            Set(c, "m_CharacterModel", model);
            extra?.Invoke(c);
            if (Costumes.TryGetValue(name, out var alt)) Controller(name + alt + "Animator");
        }

        /// <summary>The character controller: Idle and Moving loop; Attacking fires the AttackTrigger child and returns to Idle.</summary>
        static RuntimeAnimatorController Controller(string name)
        {
            var c = new RuntimeAnimatorController { name = name };
            EngineHost.AddAnimatorState(c, "Idle", 1f, null);
            EngineHost.AddAnimatorState(c, "Moving", 1f, null);
            EngineHost.AddAnimatorState(c, "Attacking", 0.6f, "Idle", "AttackTrigger", 0.3f, 0.4f, typeof(BattleAnimator));
            EngineHost.AddAnimatorState(c, "Attacked", 0.3f, "Idle");
            EngineHost.AddAnimatorState(c, "Knockup", 0.5f, "Idle");
            EngineHost.AddAnimatorState(c, "Dead", 1f, null);
            return c;
        }

        /// <summary>A battle item: the script, its trigger area collecting units of its side, and its sprite.</summary>
        static void Consumable<T>(string name, int itemId, bool targetAlly, string effect) where T : BaseConsumeable
        {
            var go = Asset(name);
            Sprited(go, name + "Icon");
            go.AddComponent<Rigidbody2D>();
            var col = go.AddComponent<CircleCollider2D>();
            col.radius = 1.5f;
            col.isTrigger = true;
            var item = go.AddComponent<T>();
            Set(item, "itemID", itemId);
            Set(item, "targetAlly", targetAlly);
            item.OnTargetEffect = effect == null ? null : Get(effect);
            item.yThreshold = 0f;
        }
    }
}
