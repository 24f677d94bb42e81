using System.Linq;
using Game.DataBase;
using Game.UI;
using GALMEZA.Game;
using GALMEZA.Game.AI;
using GALMEZA.Game.Farm.UI;
using GALMEZA.Game.Person.AI;
using GALMEZA.Game.SaveLoadModule;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    /// <summary>F: animals and NPCs on their state machines, taming, the AI snapshot.</summary>
    public class AITests : GameTest
    {
        static readonly Vector3 Home = new Vector3(50, 0, 50);

        /// <summary>An AI as its prefab holds it; the name picks the balance row (health, drop).</summary>
        static SmartAI Creature<TBehaviour>(string name, Vector3 position) where TBehaviour : SmartAIBehaviourBase
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<CapsuleCollider>();
            go.AddComponent<Animator>();
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<TBehaviour>();
            return go.AddComponent<SmartAI>();
        }

        static SmartAI Animal(string name, Vector3 position)
        {
            var ai = Creature<AnimalBehaviour>(name, position);
            ai.gameObject.AddComponent<SmartAITame>();
            return ai;
        }

        static T Set<T>(T target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        /// <summary>The game scene's player with its pool, equipment, database manager and the UI root down to the farm panel.</summary>
        static PlayerStats Player(Vector3 position)
        {
            var badge = new GameObject("Badge").AddComponent<GameButtonIndicator>();
            Set(badge, "IndicatorBackground", new GameObject("BadgeBackground"));
            Set(badge, "IndicatorField", badge.gameObject.AddComponent<UnityEngine.UI.Text>());
            var tab = new GameObject("InventoryTab").AddComponent<InventoryTabUIController>();
            tab.ButtonIndicator = badge;
            tab.UIControllers = new UIController[] { new GameObject("Farm").AddComponent<FarmUIController>() };
            var canvas = new GameObject("PlayerCanvas").AddComponent<PlayerCanvasUIController>();
            canvas.UIControllers = new UIController[] { tab };
            new GameObject("UI").AddComponent<GameUIManager>().UIControllers = new UIController[] { canvas };
            new GameObject("DataBaseManager").AddComponent<DataBaseManager>();
            new GameObject("~SmartPool").AddComponent<SmartPool>();
            new GameObject("~PlayerEquipManager").AddComponent<PlayerEquipManager>();
            var go = new GameObject("Player");
            go.transform.position = position;
            go.AddComponent<PlayerAttack>();
            return go.AddComponent<PlayerStats>();
        }

        static bool In(SmartAI ai, States state) => ai.GetComponent<SmartAIBehaviourBase>().CheckState(state);

        [Fact]
        public void AnimalIdlesThenPatrols()
        {
            var wolf = Animal("Wolf", Home);
            Engine.RunFor(1f);
            Assert.True(In(wolf, States.Idle));
            Assert.True(wolf.NavAgent.isStopped);
            Assert.Equal(Home, wolf.transform.position);
            Assert.Equal(100f, wolf.Health.CurrentValue);   // from its balance row

            Engine.RunFor(4.1f);
            Assert.True(In(wolf, States.Patrol));
            Engine.RunFor(3f);
            Assert.True(Vector3.Distance(Home, wolf.transform.position) > 3f);
        }

        /// <summary>The island's deer and savage on the host: 20 seconds on, each still patrols within its group's radius of its place.</summary>
        [Fact]
        public void TheIslandsCreaturesPatrolAroundTheirGroups()
        {
            var island = HostContinuedGame().GetRootGameObjects()[0].transform;
            var creatures = new[] { "Deer", "Savage" }.Select(name => island.Find(name).GetComponent<SmartAI>()).ToArray();
            var places = creatures.Select(ai => ai.transform.position).ToArray();
            Engine.RunFor(20f);
            for (int i = 0; i < creatures.Length; i++)
                Assert.InRange(Vector3.Distance(creatures[i].transform.position, places[i]), 0f, creatures[i].Data.GroupPatrolRadius);
        }

        [Fact]
        public void AnimalPursuesPlayerInReachAndBitesInRange()
        {
            var player = Player(Home + new Vector3(30, 0, 0));
            var wolf = Animal("Wolf", Home);
            Engine.RunFor(1f);
            Assert.Null(wolf.TargetObject);   // beyond its reaction radius

            player.transform.position = Home + new Vector3(10, 0, 0);
            Engine.Frame(2);
            Assert.Same(player, wolf.TargetObject);
            Assert.True(In(wolf, States.Purscue));
            float health = player.Health.CurrentValue;
            Engine.RunFor(2f);
            Assert.True(Vector3.Distance(wolf.transform.position, player.transform.position) < wolf.Data.AttackDistance);

            Engine.RunFor(3f);
            Assert.True(player.Health.CurrentValue <= health - wolf.Data.DamageScores);   // bitten when an attack ends
        }

        /// <summary>A wolf and a savage whose target runs off mid-attack leave the attack and move again.</summary>
        [Fact]
        public void AttackEndsWhenTheTargetRunsOff()
        {
            var player = Player(Home + new Vector3(1, 0, 0));
            var creatures = new[] { Animal("Wolf", Home), Creature<CharacterBehaviour>("Savage", Home) };
            Engine.Frame();
            foreach (var ai in creatures)
            {
                player.transform.position = Home + new Vector3(1, 0, 0);
                for (int i = 0; i < 600 && !In(ai, States.Attack); i++) Engine.Frame();
                Assert.True(In(ai, States.Attack));
                player.transform.position = Home + new Vector3(100, 0, 0);
                Engine.RunFor(3f);
                Assert.False(In(ai, States.Attack));
                Assert.False(ai.NavAgent.isStopped);
                Object.Destroy(ai.gameObject);
            }
        }

        [Fact]
        public void HarmlessAnimalEscapesAndFollowerReturnsToItsLeader()
        {
            var player = Player(Home + new Vector3(5, 0, 0));
            var deer = Animal("Deer", Home);
            deer.Data.DamageScores = 0;
            var leader = Animal("Deer", Home + new Vector3(-40, 0, 0));
            var follower = Animal("Deer", Home + new Vector3(-40, 0, 30));
            follower.Leader = leader.transform;
            Engine.Frame(2);
            Assert.True(In(deer, States.Escape));
            Engine.RunFor(10f);

            Assert.Null(deer.TargetObject);   // out of its reaction radius
            Assert.True(player.Health.CurrentValue >= 400f);   // a harmless animal never bites
            Assert.True(Vector3.Distance(follower.transform.position, leader.transform.position) < 20f);
        }

        [Fact]
        public void AnimalDiesAtZeroHealthAndDropsItsLoot()
        {
            Player(Home + new Vector3(100, 0, 0));
            var wolf = Animal("Wolf", Home);
            Engine.Frame(2);

            wolf.GetDamage(60);
            Engine.Frame(2);
            Assert.False(In(wolf, States.Die));
            wolf.GetDamage(60);
            Engine.Frame(2);
            Assert.True(In(wolf, States.Die));
            Assert.True(wolf.Animator.GetBool("IsDead"));
            Assert.True(wolf.gameObject.activeSelf);   // the body stays to be looted
            Assert.True(wolf.Drop.CanInteract);

            wolf.Drop.Use();
            Assert.Equal(2, DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == 16000001).Count);
            Assert.False(wolf.gameObject.activeSelf);
        }

        [Fact]
        public void NpcTakesARandomWeaponFromTheBalance()
        {
            var savage = Creature<CharacterBehaviour>("Savage", Home);
            savage.gameObject.AddComponent<EquipVisualController>();
            var equip = savage.gameObject.AddComponent<PresetedEquipManager>();
            equip._VisualController = savage.GetComponent<EquipVisualController>();
            equip._aiToSetup = savage;
            Engine.Frame(2);

            Assert.Contains(equip.allWeapons, w => w.Name == "Spear");
            Assert.All(equip.allWeapons, w => Assert.Equal(ItemTypes.Weapon, DataBaseManager.IdToType(w.Id)));
            Assert.Contains(equip.allWeapons, w => w.AttackRange == savage.Data.AttackDistance && (int)w.Damage == savage.Data.DamageScores
                && (int)w.DefensePenetration == savage.Data.DefensePenetration);
            Assert.True(In(savage, States.Idle));
        }

        [Fact]
        public void WeakenedAnimalTamedWithFoodFollowsThePlayerAndEatsWhenHungry()
        {
            // The farm panel's event is static: a farm plot of an earlier test may still be subscribed, as after a restart it is not.
            typeof(FarmUIController).GetField("OnItemMoved", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            var player = Player(Home + new Vector3(5, 0, 0));
            var farm = Object.FindObjectOfType<FarmUIController>();
            Resources.Load<GameObject>("TameCanvas").AddComponent<SmartAITameUIController>();   // what the prefab holds
            DataBaseManager.Instance.AddInventoryRecords(new System.Collections.Generic.List<InventoryRecord> { new InventoryRecord { Id = 16000001, Count = 3 } });

            var wolf = Animal("Wolf", Home);
            var tame = wolf.SmartAiTame;
            Engine.Frame(2);
            Assert.False(tame.CanInteract);
            wolf.Health.CurrentValue = 5;
            Engine.Frame(2);
            Assert.True(In(wolf, States.Tame));
            Assert.True(tame.TameEnabled);

            int tamed = 0;
            System.Action<SmartAITame> count = t => tamed++;
            SmartAITame.OnTameThis += count;
            tame.Use();
            tame.Use();
            farm.MoveItem(farm.Items.Single());
            SmartAITame.OnTameThis -= count;
            Assert.Equal(1, tamed);
            Assert.True(tame.IsTamed);
            Assert.Equal(100f, wolf.Health.CurrentValue);
            Assert.Equal(2, farm.Items.Single().Count);

            player.transform.position = Home + new Vector3(40, 0, 0);
            Engine.RunFor(8f);
            Assert.Null(wolf.TargetObject);
            Assert.True(Vector3.Distance(wolf.transform.position, player.transform.position) < 16f);   // around its new leader
            Assert.Equal(29, wolf.RigidCollider.gameObject.layer);   // still where Use looks

            Assert.False(tame.FeedEnabled);
            Engine.RunFor(130f);   // hunger falls as time passes
            Assert.True(tame.FeedEnabled);
            float hunger = tame.Hunger.CurrentValue;
            tame.Use();
            Assert.Equal(hunger + 20f, tame.Hunger.CurrentValue);
        }

        /// <summary>The island's deer on the host, brought down by the player: two arrows from beyond its reach (the crosshair shows the
        /// bow's sprite), then the spear as it flees, each hit with its blood; used and fed from the bag through the farm panel's slot:
        /// tamed, it goes to the player, and once hungry it is fed, then follows him on the ground; after a restart, once the island streams in again, it is still tame and where it was, and the savage too.</summary>
        [Fact]
        public void TheIslandsDeerBroughtDownAndTamedThroughTheFarmPanelIsStillTameWhereItWasAfterARestart()
        {
            T Creature<T>(string name) => UnityEngine.SceneManagement.SceneManager.GetSceneByName("PalmIsland").GetRootGameObjects()[0].transform.Find(name).GetComponent<T>();
            HostContinuedGame();
            var deer = Creature<SmartAITame>("Deer");
            DataBaseManager.Instance.AddInventoryRecords(new System.Collections.Generic.List<InventoryRecord> { new InventoryRecord { Id = 16000001, Count = 3 },
                new InventoryRecord(13000005, 1), new InventoryRecord(13000002, 1), new InventoryRecord(11000001, 10) { Name = "Arrow" } });
            InventoryRecord Bag(int id) => DataBaseManager.GameDataBase.GetRecord<InventoryRecord>(r => r.Id == id);
            var player = GALMEZA.Game.Person.PersonInput.Instance;
            void Aim() => player._controller._targetManager.LookAt(deer.transform.position + Vector3.up, 1);
            void Hit(float distance, float hold)   // the player before the deer, aiming at it, holds the attack and lets go
            {
                player.transform.position = deer.transform.position + new Vector3(0, 1, distance);   // north of it: it flees away from the savage
                Aim();
                CnControls.CnInputManager.SetButton(UserControl.SCREEN_TOUCH, true, new Vector3(Screen.width / 2, Screen.height / 2, 0));
                Engine.RunFor(hold);
                Aim();
                CnControls.CnInputManager.SetButton(UserControl.SCREEN_TOUCH, false);
                Engine.RunFor(1.5f);
            }
            var crossHair = CrossHairUIController.Instance;
            var sprite = crossHair.transform.Find("Root/Image").GetComponent<UnityEngine.UI.Image>();
            Assert.NotNull(sprite.sprite);
            Assert.Same(crossHair.DefaultCrossHair, sprite.sprite);
            PlayerEquipManager.Instance.Equip(Bag(13000005));
            Assert.Same(crossHair.arrayAttackTypes.Single(x => x.AttackType == GameItems.AttackType.Bow).sprite, sprite.sprite);   // the bow's
            Assert.NotSame(crossHair.DefaultCrossHair, sprite.sprite);
            PlayerEquipManager.Instance.TakeSupply(Bag(11000001));
            Hit(17, 1);
            Hit(17, 1);
            Assert.Equal(34f, deer.Health.CurrentValue);   // 60, less 13 an arrow; it grazes on
            PlayerEquipManager.Instance.Equip(Bag(13000002));
            Hit(1.5f, 0.05f);
            Hit(1.5f, 0.05f);
            Assert.True(deer.TameEnabled);   // 4 left, under a tenth
            Assert.Equal(0f, deer.transform.position.y, 3);   // it fled on the ground
            Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("DeerBlood"));

            deer.Use();
            var farm = Object.FindObjectOfType<FarmUIController>();
            farm.transform.Find("FarmSlot").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(deer.IsTamed);
            Assert.Equal(2, farm.Items.Single().Count);
            Engine.RunFor(125f);   // hunger falls as time passes
            Assert.True(deer.FeedEnabled);
            float hunger = deer.Hunger.CurrentValue;
            deer.Use();
            Assert.Equal(hunger + 20f, deer.Hunger.CurrentValue);
            deer.transform.position = new Vector3(30, 0, 30);   // on open ground, 20 m from him: the tame deer follows him on the ground
            player.transform.position = new Vector3(50, 1, 30);
            float away = Vector3.Distance(deer.transform.position, player.transform.position);
            var states = deer.GetComponent<SmartAIBehaviourBase>();
            for (int i = 0; i < 40; i++, Engine.RunFor(0.2f))   // once its idle wait is over
                if (states.CheckState(States.Evade)) Assert.Equal(0f, deer.transform.position.y, 3);
            Assert.True(Vector3.Distance(deer.transform.position, player.transform.position) < away - 5f);
            var places = new[] { deer.transform.position, Creature<SmartAI>("Savage").transform.position };
            Object.FindObjectOfType<SaveController>().SaveAll(SaveController.GlobalSaveId);

            Engine.Reset();   // the game starts again
            Host.GameScenes.Load();
            Engine.Frame(30);
            deer = Creature<SmartAITame>("Deer");
            Assert.True(deer.IsTamed);
            Assert.InRange(Vector3.Distance(deer.transform.position, places[0]), 0f, 1f);
            Assert.InRange(Vector3.Distance(Creature<SmartAI>("Savage").transform.position, places[1]), 0f, 1f);   // the untamed too
        }
    }
}
