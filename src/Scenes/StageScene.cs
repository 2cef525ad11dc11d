/*
 * Builds the visual and audio side of one Stage and keeps it in step with that stage. The
 * constructor sets up the camera, light, player items, sounds and particle systems, then creates
 * scene items for the balls, enemies, platforms and ladders the stage already holds. After that
 * the scene follows the stage only through its events. Spawn handlers create items and store them
 * in dictionaries keyed by Id or hash code, removal handlers look them up, take them out of the
 * scene and drop the key, and the other handlers play panned sounds and particle bursts. Update
 * switches the two looping time sounds from the stage's flags each frame, and Dispose detaches
 * every handler and disposes the sounds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Audios;
using Quasar.Elements;
using Quasar.Particles;
using Quasar.Particles.Emitters;
using Quasar.Global;
using AvatarPanic.Items.Game;
using AvatarPanic.Logic;
using AvatarPanic.Logic.Stage;
using AvatarPanic.Logic.Stage.Enemies;
using AvatarPanic.Logic.Mode.Campaign;
using Quasar;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Logic.Mode;

namespace AvatarPanic.Scenes
{
    /// <summary>
    /// Shows the stage and the items on it.
    /// </summary>
    class StageScene : Quasar.Scene
    {
        /// <summary>
        /// The stage of the game.
        /// </summary>
        Stage stage;

        /// <summary>
        /// Single scene light, tinted from the level definition in the constructor.
        /// </summary>
        Light light;
        /// <summary>
        /// Also assigned to the scene's Camera and added as an element, so the same object is both
        /// the active view and a scene child.
        /// </summary>
        GameCamera gameCamera;

        #region Game Items

        /// <summary>
        /// A container containing all the stage's balls.
        /// </summary>
        Dictionary<int, BallItem> ballNodes;

        /// <summary>
        /// A container holding all the stage's powerups.
        /// </summary>
        Dictionary<int, PowerupItem> powerupNodes;

        /// <summary>
        /// A container holding all the stage's enemies.
        /// </summary>
        Dictionary<int, EnemyItem> enemyNodes;

        /// <summary>
        /// A container holding all the stage's platforms.
        /// </summary>
        Dictionary<int, BlockItem> platformNodes;

        /// <summary>
        /// A container holding all the stage's grapples.
        /// </summary>
        Dictionary<int, GrappleItem> grappleNodes;

        /// <summary>
        /// Rebuilt on every stage reset: each entry is removed from the scene and the list cleared
        /// before new ladders are created from stage.Stairs.
        /// </summary>
        List<LadderItem> ladderItems;

        #endregion

        #region Audio

        /// <summary>
        /// Most of these sounds have their Pan set from the event's X position just before Start,
        /// so the stereo position follows the object that caused the sound.
        /// </summary>
        PooledAudio pickupSound;
        PooledAudio pickupScoreSound;
        PooledAudio pickupSandClockSound;
        PooledAudio pickupClockSound;
        SimpleAudio pickupShieldSound;
        PooledAudio blockBreakSound;
        SimpleAudio deathSound;
        PooledAudio ghostBurstSound;
        SimpleAudio timeSlowSound;
        SimpleAudio slowdownSound;
        PooledAudio appearSound;
        SimpleAudio helicopterHitSound;
        GroupedAudio ghostMumbleSound;
        PooledAudio ghostPreBurstSound;
        GroupedAudio ballPopSound;
        PooledAudio weaponShoot;
        PooledAudio weaponMachineGun;
        PooledAudio weaponShotGun;
        SimpleAudio weaponHooked;
        PooledAudio weaponHarpoonRemoved;
        PooledAudio explosionSound;
        PooledAudio ballMetalPopSound;

        #endregion

        #region Particle Systems

        /// <summary>
        /// Particle system played when a powerup got picked up.
        /// </summary>
        ParticleSystem powerupPickupParticles;

        /// <summary>
        /// Particle system played when a grapple has been removed.
        /// </summary>
        ParticleSystem grappleHitTopParticles;

        /// <summary>
        /// The particle system played when an enemy appears.
        /// </summary>
        ParticleSystem appearParticles;

        /// <summary>
        /// The particle system played when a ball has been destroyed.
        /// </summary>
        ParticleSystem ballPopParticles;

        /// <summary>
        /// The particle system played when a ghost burst.
        /// </summary>
        ParticleSystem ghostBurstParticles;

        /// <summary>
        /// The particle system played when a ball has been destroyed in the evil state.
        /// </summary>
        ParticleSystem ballPopFireParticles;

        /// <summary>
        /// The particle system played when a platform has been removed.
        /// </summary>
        ParticleSystem shatteredGlassParticles;

        /// <summary>
        /// The emitter within the <see cref="shatteredGlassParticles"/> particle system.
        /// </summary>
        RectangleEmitter shatteredGlassEmitter;

        /// <summary>
        /// The particle system played when a shot hits a ball.
        /// </summary>
        ParticleSystem sparkHitParticles;

        /// <summary>
        /// The particle system played when a player has died.
        /// </summary>
        ParticleSystem playerDieParticles;

        #endregion

        /// <summary>
        /// The background scene node.
        /// </summary>
        Element bgNode;

        /// <summary>
        /// Fixed at construction from the type of GameManager.CurrentGame; PlayMusic reads it to
        /// pick the song list.
        /// </summary>
        bool isCampaign;

        /// <summary>
        /// The game's camera.
        /// </summary>
        public GameCamera GameCamera
        {
            // Read-only; the camera is created once in the constructor and never replaced.
            get { return gameCamera; }
        }
        
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="stage">The stage instance of the game.</param>
        public StageScene(Stage stage)
        {
            // Kept for the scene's lifetime and set to null in Dispose after all handlers are
            // detached.
            this.stage = stage;

            // Evaluated once, so a change of the current game after construction does not affect
            // which music plays on reset.
            isCampaign = GameManager.CurrentGame is CampaignGameData;

            // The camera is given the stage, and it becomes the scene's active camera before any
            // other element is added.
            gameCamera = new GameCamera(stage);
            Camera = gameCamera;
            Add(gameCamera);

            light = new Quasar.Elements.Light(stage.LevelDefinition.TintColor);
            // Ambient is the tint darkened by 0.3 per channel and held inside 0..1, e.g. a tint of
            // (0.8, 0.5, 0.2) gives an ambient of (0.5, 0.2, 0).
            light.Ambient = Vector3.Clamp(stage.LevelDefinition.TintColor - new Vector3(0.3f), Vector3.Zero, Vector3.One);
            light.Specular = Vector3.One;
            light.Attenuation = new Vector3(1, 0, 0);
            
            // Places the light 10 units left of the origin, 10 units above the level's height and
            // 20 units along Z, so it sits outside the playfield on the upper left.
            light.Transform.Translation = new Vector3(-10, stage.LevelDefinition.LevelSize.Y + 10, 20);
            light.UpdateRotationFromTranslation();

            this.addLight(light);
            

            // One PlayerItem per player that exists now; this scene creates no player items later,
            // since it handles no player spawn event.
            foreach (Player player in stage.Players)
                Add(new PlayerItem(player));

            #region Initalize Audio

            // Sound names must exist in SoundEffectManager.SoundEffects; a missing key makes the
            // dictionary lookup throw and the scene is never built.
            pickupSound = new PooledAudio(SoundEffectManager.SoundEffects["ItemPickup"], 4);
            pickupScoreSound = new PooledAudio(SoundEffectManager.SoundEffects["Cash"], 4);
            pickupSandClockSound = new PooledAudio(SoundEffectManager.SoundEffects["PowerupSandclock"], 2);
            pickupClockSound = new PooledAudio(SoundEffectManager.SoundEffects["PowerupClock"], 2);
            pickupShieldSound = new SimpleAudio(SoundEffectManager.SoundEffects["PowerupShield"]);
            // Three pop variants go into one GroupedAudio so that all ball pops share a single Pan
            // and Start call.
            ballPopSound = new GroupedAudio();
            ballPopSound.AddAudio(SoundEffectManager.SoundEffects["Pop1"]);
            ballPopSound.AddAudio(SoundEffectManager.SoundEffects["Pop2"]);
            ballPopSound.AddAudio(SoundEffectManager.SoundEffects["Pop3"]);
            weaponShoot = new PooledAudio(SoundEffectManager.SoundEffects["WeaponShoot"], 8);
            weaponMachineGun = new PooledAudio(SoundEffectManager.SoundEffects["WeaponMachineGun"], 4);
            weaponShotGun = new PooledAudio(SoundEffectManager.SoundEffects["WeaponShotgun"], 2);
            weaponHooked = new SimpleAudio(SoundEffectManager.SoundEffects["WeaponPlant"]);
            weaponHarpoonRemoved = new PooledAudio(SoundEffectManager.SoundEffects["WeaponHarpoonRemove"], 4);
            blockBreakSound = new PooledAudio(SoundEffectManager.SoundEffects["BlockBreak"], 4);
            deathSound = new SimpleAudio(SoundEffectManager.SoundEffects["PlayerDie"]);
            ghostBurstSound = new PooledAudio(SoundEffectManager.SoundEffects["GhostBurst"], 2);
            timeSlowSound = new SimpleAudio(SoundEffectManager.SoundEffects["TimeSlow"]);
            // Both time-effect sounds loop; Update starts and stops them from the stage's flags
            // instead of playing them once per event.
            timeSlowSound.Loop = true;
            slowdownSound = new SimpleAudio(SoundEffectManager.SoundEffects["Slowdown"]);
            slowdownSound.Loop = true;
            explosionSound = new PooledAudio(SoundEffectManager.SoundEffects["Explosion"], 3);
            appearSound = new PooledAudio(SoundEffectManager.SoundEffects["UfoSound"], 6);
            // The enemy appear sound is the only one whose volume is lowered here, to 0.8.
            appearSound.Volume = 0.8f;
            helicopterHitSound = new SimpleAudio(SoundEffectManager.SoundEffects["HelicopterHit"]);
            ghostMumbleSound = new GroupedAudio();
            ghostMumbleSound.AddAudio(SoundEffectManager.SoundEffects["GhostMumble1"]);
            ghostMumbleSound.AddAudio(SoundEffectManager.SoundEffects["GhostMumble2"]);
            ghostMumbleSound.AddAudio(SoundEffectManager.SoundEffects["GhostMumble3"]);
            ghostPreBurstSound = new PooledAudio(SoundEffectManager.SoundEffects["GhostPreBurst"], 2);
            ballMetalPopSound = new PooledAudio(SoundEffectManager.SoundEffects["MetalPop"], 4);

            #endregion

            #region Initalize Particle Systems

            // Every particle system is loaded once, added to the scene, and then reused by Burst
            // at different positions for each event.
            powerupPickupParticles = ParticleSystem.Load("PowerupPickup");
            Add(powerupPickupParticles);

            grappleHitTopParticles = ParticleSystem.Load("DustHit");
            Add(grappleHitTopParticles);

            appearParticles = ParticleSystem.Load("Appear");
            Add(appearParticles);

            ballPopParticles = ParticleSystem.Load("BallPop");
            Add(ballPopParticles);

            ghostBurstParticles = ParticleSystem.Load("GhostBurst");
            Add(ghostBurstParticles);

            ballPopFireParticles = ParticleSystem.Load("BallPopFire");
            Add(ballPopFireParticles);

            shatteredGlassParticles = ParticleSystem.Load("ShatteredGlass");
            Add(shatteredGlassParticles);
            // The cast requires the ShatteredGlass system to contain an emitter named GlassEmitter
            // of type RectangleEmitter; stage_OnPlatformRemoved resizes it before each burst.
            shatteredGlassEmitter = (RectangleEmitter)shatteredGlassParticles.getEmitter("GlassEmitter");

            sparkHitParticles = ParticleSystem.Load("SparkHit");
            Add(sparkHitParticles);

            playerDieParticles = ParticleSystem.Load("PlayerDie");
            Add(playerDieParticles);

            #endregion

            Add(new ShadowsItem(stage));

            // Must exist before the loop below, because stage_OnBallSpawn adds to it.
            ballNodes = new Dictionary<int, BallItem>();
            // Created before stage_OnStageReset runs, which iterates and clears this list.
            ladderItems = new List<LadderItem>();


            // Existing balls are sent through the spawn handler before it is subscribed, so each
            // ball present now gets exactly one BallItem and later balls come only from the event.
            foreach (Ball ball in stage.Balls)
                stage_OnBallSpawn(stage, ball);

            stage.OnBallSpawn += new Action<Stage, Ball>(stage_OnBallSpawn);
            stage.OnBallRemoved += new Action<Stage, Ball>(stage_OnBallRemoved);
            stage.OnBallDestroyed += new Action<Stage, Ball>(stage_OnBallDestroyed);
            stage.OnBallHit += new Action<Stage, Ball>(stage_OnBallHit);
            stage.OnPowerUpSpawn += new Action<Stage, PowerUp>(stage_OnPowerUpSpawn);
            stage.OnPowerUpRemoved += new Action<Stage, PowerUp>(stage_OnPowerUpRemoved);
            stage.OnPowerUpPickedUp += new Action<Stage, Player, PowerUp>(stage_OnPowerUpPickedUp);
            stage.OnEnemyRemoved += new Action<Stage, Enemy>(stage_OnEnemyRemoved);
            stage.OnEnemySpawn += new Action<Stage, Enemy, Enemy.EnemyTypes>(stage_OnEnemySpawn);
            stage.OnEnemyDie += new Action<Stage, Enemy>(stage_OnEnemyDie);
            stage.OnEnemyHit += new Action<Stage, Enemy>(stage_OnEnemyHit);
            stage.OnPlayerDead += new Action<Stage, Player>(stage_OnPlayerDead);
            stage.OnResumeGameAfterPlayerDied += new Action<Stage, Player>(stage_OnResumeGameAfterPlayerDied);

            // Created just before the direct reset call below, which adds one BlockItem per
            // platform to this dictionary.
            platformNodes = new Dictionary<int, BlockItem>();
            stage.OnPlatformRemoved += new Action<Stage, Platform>(stage_OnPlatformRemoved);
            stage.OnStageReset += new Action<Stage>(stage_OnStageReset);
            // Called directly to start the music and build platforms and ladders for the current
            // layout; later resets arrive through the event subscribed on the line above.
            stage_OnStageReset(stage);

            // The background element is loaded from a path made of the level's BackgroundScene
            // name, e.g. a name of "City" loads "Scenes/CityBGScene".
            bgNode = ElementLoader.Load("Scenes/" + stage.LevelDefinition.BackgroundScene + "BGScene");
            Add(bgNode);

            powerupNodes = new Dictionary<int, PowerupItem>();
            // Must be created before the enemy loop below, which adds to it through
            // stage_OnEnemySpawn.
            enemyNodes = new Dictionary<int, EnemyItem>();
            // Enemies present from the start were spawned by LoadLevel, before this scene existed.
            foreach (Enemy enemy in stage.Enemies)
                stage_OnEnemySpawn(stage, enemy, enemy is GhostEnemy ? Enemy.EnemyTypes.Ghost : enemy is HelicopterEnemy ? Enemy.EnemyTypes.Helicopter : Enemy.EnemyTypes.Ufo);
            // Grapple handlers are subscribed last; no grapples are mirrored here from the stage
            // at construction.
            grappleNodes = new Dictionary<int, GrappleItem>();
            stage.OnGrappleSpawn += new Action<Stage, Grapple>(stage_OnGrappleSpawn);
            stage.OnGrappleRemoved += new Action<Stage, Grapple>(stage_OnGrappleRemoved);
            stage.OnGrappleHooked += new Action<Stage, Grapple>(stage_OnGrappleHooked);
            stage.OnWeaponShoot += new Action<Stage, Player, Weapon.WeaponTypes>(stage_OnWeaponShoot);
        }

        /// <summary>
        /// Chooses the "Game" song list for campaign games and "Panic" for every other game type;
        /// called on each stage reset.
        /// </summary>
        private void PlayMusic()
        {
            if (isCampaign)
                XACTJukebox.Instance.StartSonglist("Game");
            else
                XACTJukebox.Instance.StartSonglist("Panic");
        }

        /// <summary>
        /// Resumes the jukebox that stage_OnPlayerDead paused, so these two events are expected in
        /// pairs.
        /// </summary>
        private void stage_OnResumeGameAfterPlayerDied(Stage arg1, Player arg2)
        {
            XACTJukebox.Instance.Resume();
        }

        private void stage_OnBallHit(Stage arg1, Ball arg2)
        {
            // Pitch varies a little on each hit: if NextFloat returns 0.1, the metal pop plays at
            // speed 1.1.
            ballMetalPopSound.Speed = 1f + GameMath.Random.NextFloat(0.2f);
            ballMetalPopSound.Pan = PositionToPan(arg2.WorldPosition.X);

            ballMetalPopSound.Start();
            // Subtracting a negative Y offset adds the ball's radius to Y, so the sparks appear at
            // the ball's top edge and not at its centre.
            sparkHitParticles.Burst(arg2.WorldPosition - new Vector3(0, -GameGlobals.BallRadius(arg2.Size), 0));
        }

        private float PositionToPan(float xPosition)
        {
            // Maps X across the level width onto the stereo range, then clamps it into -1..1. With
            // a width of 20, X = 0 gives -1, X = 5 gives -0.5, X = 10 gives 0 and X = 20 gives 1;
            // a position past either side stays at the edge value.
            return GameMath.Clamp(-1, 1, (2 * xPosition / stage.LevelDefinition.LevelSize.X) - 1);
        }

        private void stage_OnBallDestroyed(Stage arg1, Ball arg2)
        {
            // Evil balls get the fire burst and an explosion; every other movement type gets the
            // ordinary pop particles and one of the grouped pop sounds.
            if (arg2.Data.MovementType == Ball.MovementTypes.Evil)
            {
                ballPopFireParticles.Burst(arg2.WorldPosition);

                explosionSound.Pan = PositionToPan(arg2.WorldPosition.X);
                // The base speed of 1.5 plays the explosion higher for evil balls than for enemy
                // deaths, which use a base of 1.
                explosionSound.Speed = 1.5f + GameMath.Random.NextFloat(-0.2f, 0.2f);
                explosionSound.Start();
            }
            else
            {
                ballPopParticles.Burst(arg2.WorldPosition);
                ballPopSound.Pan = PositionToPan(arg2.WorldPosition.X);
                ballPopSound.Start();
            }
        }

        private void stage_OnEnemyHit(Stage arg1, Enemy arg2)
        {
            // Only helicopters and ghosts make a hit sound; any other enemy type is hit silently.
            if (arg2 is HelicopterEnemy)
            {
                helicopterHitSound.Pan = PositionToPan(arg2.WorldPosition.X);
                helicopterHitSound.Start();
            }
            else if (arg2 is GhostEnemy)
            {
                GhostEnemy ghost = (GhostEnemy)arg2;
                // A ghost hit while in its Countdown state also plays the pre-burst sound, and the
                // mumble below plays on every ghost hit.
                if (ghost.State == GhostEnemy.States.Countdown)
                {
                    ghostPreBurstSound.Pan = PositionToPan(arg2.WorldPosition.X);
                    ghostPreBurstSound.Start();
                }

                ghostMumbleSound.Pan = PositionToPan(arg2.WorldPosition.X);
                ghostMumbleSound.Start();
            }
        }

        private void stage_OnEnemyDie(Stage arg1, Enemy arg2)
        {
            if (arg2 is GhostEnemy)
            {
                // Both death bursts are raised 0.5 on Y above the enemy's position.
                ghostBurstParticles.Burst(arg2.WorldPosition + new Vector3(0, 0.5f, 0));

                ghostBurstSound.Pan = PositionToPan(arg2.WorldPosition.X);
                ghostBurstSound.Start();
            }
            else
            {
                explosionSound.Speed = 1f + GameMath.Random.NextFloat(-0.2f, 0.2f);
                explosionSound.Pan = PositionToPan(arg2.WorldPosition.X);
                explosionSound.Start();

                // Enemies that are not ghosts reuse the powerup pickup particles for their death
                // burst.
                powerupPickupParticles.Burst(arg2.WorldPosition + new Vector3(0,0.5f,0));
            }
        }

        private void stage_OnWeaponShoot(Stage arg1, Player arg2, Weapon.WeaponTypes arg3)
        {
            // The six grapple and hook types share one shoot sound, Machinegun and Shotgun each
            // have their own, and any other weapon type plays nothing.
            switch (arg3)
            {
                case Weapon.WeaponTypes.Grapple:
                case Weapon.WeaponTypes.DoubleGrapple:
                case Weapon.WeaponTypes.Hook:
                case Weapon.WeaponTypes.DoubleHook:
                case Weapon.WeaponTypes.DiagonalGrapple:
                case Weapon.WeaponTypes.FastGrapple:
                    // Grapple shots vary less in pitch than most other sounds: if NextFloat
                    // returns 0.03, the speed is 1.03.
                    weaponShoot.Speed = 1f + GameMath.Random.NextFloat(0.05f);
                    weaponShoot.Pan = PositionToPan(arg2.WorldPosition.X);
                    weaponShoot.Start();
                    break;
                case Weapon.WeaponTypes.Machinegun:
                    weaponMachineGun.Pan = PositionToPan(arg2.WorldPosition.X);
                    weaponMachineGun.Start();
                    break;
                case Weapon.WeaponTypes.Shotgun:
                    weaponShotGun.Pan = PositionToPan(arg2.WorldPosition.X);
                    weaponShotGun.Start();
                    break;
            }
        }

        /// <summary>
        /// Restarts the music and stops both looping time sounds so neither carries over into the
        /// new round.
        /// </summary>
        private void stage_OnStageReset(Stage obj)
        {
            PlayMusic();
            slowdownSound.Stop();
            timeSlowSound.Stop();

            // Ladders are fully replaced: the old items leave the scene and the list is cleared
            // before new ones are made from stage.Stairs.
            foreach (LadderItem ladder in ladderItems)
            {
                Remove(ladder);
            }
            ladderItems.Clear();

            string platformTexture;
            BlockItem item;
            // Each platform in stage.Platforms gets a new BlockItem keyed by its hash code.
            // Dictionary.Add throws on a key that is already present, so a platform still tracked
            // from before must have gone through stage_OnPlatformRemoved before the next reset.
            foreach (Platform platform in stage.Platforms)
            {
                platformTexture = stage.LevelDefinition.PlatformTexture;
                // Breakable platforms take the level's breakable texture; all others use the plain
                // platform texture.
                if (platform.CanBreak)
                    platformTexture = stage.LevelDefinition.BreakablePlatformTexture;

                item = new BlockItem(platform, platformTexture);
                Add(item);
                platformNodes.Add(platform.GetHashCode(), item);
            }
            LadderItem l;
            foreach (Stair stair in stage.Stairs)
            {
                // Ladders are drawn with the level's plain platform texture.
                l = new LadderItem(stair, stage.LevelDefinition.PlatformTexture);
                ladderItems.Add(l);
                Add(l);
            }
        }

        private void stage_OnPlayerDead(Stage arg1, Player arg2)
        {
            // The music is paused only here and resumed in stage_OnResumeGameAfterPlayerDied; the
            // death sound and particles still play because they are not part of the jukebox.
            XACTJukebox.Instance.Pause();
            deathSound.Start();

            playerDieParticles.Burst(arg2.WorldPosition);
        }

        private void stage_OnGrappleHooked(Stage arg1, Grapple arg2)
        {
            // If NextFloat returns 0.2, the hooked sound plays at speed 1.2.
            weaponHooked.Speed = 1f + GameMath.Random.NextFloat(0.2f);
            weaponHooked.Pan = PositionToPan(arg2.WorldPosition.X);
            weaponHooked.Start();
        }

        private void stage_OnPowerUpPickedUp(Stage arg1, Player arg2, PowerUp arg3)
        {
            // Reads the PowerupItem by the powerup's Id, so the pickup event must arrive before
            // the powerup is removed; after stage_OnPowerUpRemoved the key is gone and this lookup
            // throws.
            powerupPickupParticles.Burst(powerupNodes[arg3.Id].Transform.Translation);

            // The sounds are panned by the player's X, not the powerup's.
            switch (arg3.PowerUpType)
            {
                case PowerUp.PowerUpTypes.Score_Small:
                case PowerUp.PowerUpTypes.Score_Medium:
                case PowerUp.PowerUpTypes.Score_Big:
                    pickupScoreSound.Pan = PositionToPan(arg2.WorldPosition.X);
                    pickupScoreSound.Start();
                    break;
                case PowerUp.PowerUpTypes.Shield:
                    pickupShieldSound.Pan = PositionToPan(arg2.WorldPosition.X);
                    pickupShieldSound.Start();
                    break;
                case PowerUp.PowerUpTypes.Slowdown:
                    pickupSandClockSound.Pan = PositionToPan(arg2.WorldPosition.X);
                    pickupSandClockSound.Start();
                    break;
                case PowerUp.PowerUpTypes.StopTime:
                    pickupClockSound.Pan = PositionToPan(arg2.WorldPosition.X);
                    pickupClockSound.Start();
                    break;
                // ExtraLife and Dynamite pickups play no sound here, only the particle burst
                // above; any type not listed falls to the generic pickup sound.
                case PowerUp.PowerUpTypes.ExtraLife:
                case PowerUp.PowerUpTypes.Dynamite:
                    break;
                default:
                    pickupSound.Pan = PositionToPan(arg2.WorldPosition.X);
                    pickupSound.Start();
                    break;
            }

        }

        /// <summary>
        /// Event that gets called when a grapple has been removed.
        /// </summary>
        /// <param name="arg1">The stage.</param>
        /// <param name="arg2">The removed grapple.</param>
        void stage_OnGrappleRemoved(Stage arg1, Grapple arg2)
        {
            // The item is always removed from the scene and the dictionary; the sound and dust
            // below only play while the stage is in a playable state.
            Remove(grappleNodes[arg2.Id]);
            grappleNodes.Remove(arg2.Id);

            if (stage.IsInPlayableState)
            {
                // Hooks, machine-gun shots and shotgun shots vanish without the harpoon removal
                // sound, but they still get the dust burst.
                if (arg2.GrappleType != Grapple.GrappleTypes.Hook && arg2.GrappleType != Grapple.GrappleTypes.MachinegunShot && arg2.GrappleType != Grapple.GrappleTypes.ShotgunShot)
                {
                    weaponHarpoonRemoved.Pan = PositionToPan(arg2.WorldPosition.X);
                    weaponHarpoonRemoved.Start();
                }
                grappleHitTopParticles.Burst(arg2.WorldPosition);
            }
        }

        /// <summary>
        /// Event that gets called when a grapple has been spawned.
        /// </summary>
        /// <param name="arg1">The stage.</param>
        /// <param name="arg2">The spawned grapple.</param>
        void stage_OnGrappleSpawn(Stage arg1, Grapple arg2)
        {
            // Keyed by grapple Id; a second spawn with the same Id would make Dictionary.Add
            // throw.
            GrappleItem grappleItem = new GrappleItem(arg2);
            Add(grappleItem);
            grappleNodes.Add(arg2.Id, grappleItem);
        }

        /// <summary>
        /// Event that gets called when a platform has been removed.
        /// </summary>
        /// <param name="arg1">The stage.</param>
        /// <param name="arg2">The removed platform.</param>
        void stage_OnPlatformRemoved(Stage arg1, Platform arg2)
        {
            // Glass effects only play for breakable platforms during play; the BlockItem is
            // removed in every case.
            if (stage.IsInPlayableState && arg2.CanBreak)
            {
                blockBreakSound.Speed = 1f + GameMath.Random.NextFloat(0.2f);
                blockBreakSound.Pan = PositionToPan(arg2.WorldPosition.X);
                blockBreakSound.Start();

                // The shared emitter is resized to this platform's width and height before
                // bursting, so the glass fills the platform's area; the size stays set until the
                // next breakable platform is removed.
                shatteredGlassEmitter.width = arg2.Data.Width;
                shatteredGlassEmitter.height = arg2.Data.Height;
                Vector3 position = arg2.WorldPosition;
                shatteredGlassEmitter.Burst(ref position);
            }

            // Looked up by the platform's hash code, the same key stage_OnStageReset used when it
            // added the item.
            Remove(platformNodes[arg2.GetHashCode()]);
            platformNodes.Remove(arg2.GetHashCode());
        }
        
        /// <summary>
        /// Event that gets called when an enemy has spawned.
        /// </summary>
        /// <param name="arg1">The stage.</param>
        /// <param name="arg2">The spawned enemy.</param>
        /// <param name="arg3">The type of the enemy.</param>
        void stage_OnEnemySpawn(Stage arg1, Enemy arg2, Enemy.EnemyTypes arg3)
        {
            // Also called from the constructor for enemies already on the stage, so those get the
            // appear particles and sound as well.
            EnemyItem enemyItem = new EnemyItem(arg2, arg3);
            Add(enemyItem);
            // Enemies are keyed by hash code instead of an Id, and stage_OnEnemyRemoved must use
            // the same key.
            enemyNodes.Add(arg2.GetHashCode(), enemyItem);

            appearParticles.Burst(arg2.WorldPosition);

            // If NextFloat returns -0.1, the appear sound plays at speed 0.9.
            appearSound.Speed = 1f + GameMath.Random.NextFloat(-0.2f, 0.2f);
            appearSound.Pan = PositionToPan(arg2.WorldPosition.X);
            appearSound.Start();
        }

        /// <summary>
        /// Event that gets called when an enemy has been removed.
        /// </summary>
        /// <param name="arg1">The stage.</param>
        /// <param name="arg2">The removed enemy.</param>
        void stage_OnEnemyRemoved(Stage arg1, Enemy arg2)
        {
            // The removal must match an earlier spawn; a missing key makes the dictionary indexer
            // throw.
            Remove(enemyNodes[arg2.GetHashCode()]);
            enemyNodes.Remove(arg2.GetHashCode());
        }

        /// <summary>
        /// Event that gets called when a powerup has been removed.
        /// </summary>
        /// <param name="arg1">The stage.</param>
        /// <param name="arg2">The removed powerup.</param>
        void stage_OnPowerUpRemoved(Stage arg1, PowerUp arg2)
        {
            // The PowerupItem leaves the scene here, which is why stage_OnPowerUpPickedUp must run
            // before this handler for the same powerup.
            Remove(powerupNodes[arg2.Id]);
            powerupNodes.Remove(arg2.Id);
        }

        /// <summary>
        /// Event that gets called when a powerup has spawned.
        /// </summary>
        /// <param name="arg1">The stage.</param>
        /// <param name="arg2">The spawned powerup.</param>
        void stage_OnPowerUpSpawn(Stage arg1, PowerUp arg2)
        {
            // Keyed by powerup Id; stage_OnPowerUpPickedUp and stage_OnPowerUpRemoved both look
            // the item up by that Id.
            PowerupItem powerupItem = new PowerupItem(arg2);
            Add(powerupItem);
            powerupNodes.Add(arg2.Id, powerupItem);
        }

        /// <summary>
        /// Event that gets called when a ball has been removed.
        /// </summary>
        /// <param name="arg1">The stage.</param>
        /// <param name="arg2">The removed ball.</param>
        void stage_OnBallRemoved(Stage arg1, Ball arg2)
        {
            // The ball's item must have been added by stage_OnBallSpawn; otherwise the indexer
            // throws.
            Remove(ballNodes[arg2.Id]);
            ballNodes.Remove(arg2.Id);
        }

        /// <summary>
        /// Event that gets called when a ball has spawned.
        /// </summary>
        /// <param name="arg1">The stage.</param>
        /// <param name="arg2">The spawned ball.</param>
        void stage_OnBallSpawn(Stage arg1, Ball arg2)
        {
            // Ball colour comes from the level: ZeroGravity balls use the diamond colour, Evil
            // balls are black (all-zero colour), and every other type uses the level's ball
            // colour.
            Vector3 color = stage.LevelDefinition.BallColor;

            if (arg2.Data.MovementType == Ball.MovementTypes.ZeroGravity)
                color = stage.LevelDefinition.DiamondColor;
            else if (arg2.Data.MovementType == Ball.MovementTypes.Evil)
                color = Vector3.Zero;

            BallItem ballItem = new BallItem(arg2, color);
            Add(ballItem);
            // Keyed by ball Id, the same key stage_OnBallRemoved uses.
            ballNodes.Add(arg2.Id, ballItem);
        }

        /// <summary>
        /// Updates the scene.
        /// </summary>
        public override void Update()
        {
            // The stop-time loop plays only while time is stopped and the stage is playable, and
            // it stops as soon as either condition is false.
            if (stage.IsStopTime && stage.IsInPlayableState)
                timeSlowSound.Start();
            else
                timeSlowSound.Stop();

            // Slowdown requires that time is not stopped, so the two loops are never started in
            // the same frame; a stop-time effect silences the slowdown loop.
            if (stage.IsSlowdown && stage.IsInPlayableState && !stage.IsStopTime)
                slowdownSound.Start();
            else
                slowdownSound.Stop();

            // Runs after the sound switches so the base scene update sees the same state.
            base.Update();
        }

        /// <summary>
        /// Renders the scene.
        /// </summary>
        public override void Render()
        {
            // Adds nothing to the base rendering.
            base.Render();
        }

        /// <summary>
        /// Disposes the scene and frees memory.
        /// </summary>
        public override void Dispose()
        {
            // Removing with a new delegate instance works because delegates compare equal when
            // they wrap the same method on the same target; every event subscribed in the
            // constructor is detached here.
            stage.OnBallSpawn -= new Action<Stage, Ball>(stage_OnBallSpawn);
            stage.OnBallRemoved -= new Action<Stage, Ball>(stage_OnBallRemoved);
            stage.OnBallDestroyed -= new Action<Stage, Ball>(stage_OnBallDestroyed);
            stage.OnBallHit -= new Action<Stage, Ball>(stage_OnBallHit);

            stage.OnPowerUpSpawn -= new Action<Stage, PowerUp>(stage_OnPowerUpSpawn);
            stage.OnPowerUpRemoved -= new Action<Stage, PowerUp>(stage_OnPowerUpRemoved);
            stage.OnPowerUpPickedUp -= new Action<Stage, Player, PowerUp>(stage_OnPowerUpPickedUp);

            stage.OnEnemyRemoved -= new Action<Stage, Enemy>(stage_OnEnemyRemoved);
            stage.OnEnemySpawn -= new Action<Stage, Enemy, Enemy.EnemyTypes>(stage_OnEnemySpawn);
            stage.OnEnemyDie -= new Action<Stage, Enemy>(stage_OnEnemyDie);
            stage.OnEnemyHit -= new Action<Stage, Enemy>(stage_OnEnemyHit);

            stage.OnPlayerDead -= new Action<Stage, Player>(stage_OnPlayerDead);
            stage.OnResumeGameAfterPlayerDied -= new Action<Stage, Player>(stage_OnResumeGameAfterPlayerDied);

            stage.OnPlatformRemoved -= new Action<Stage, Platform>(stage_OnPlatformRemoved);
            stage.OnStageReset -= new Action<Stage>(stage_OnStageReset);

            stage.OnGrappleSpawn -= new Action<Stage, Grapple>(stage_OnGrappleSpawn);
            stage.OnGrappleRemoved -= new Action<Stage, Grapple>(stage_OnGrappleRemoved);
            stage.OnGrappleHooked -= new Action<Stage, Grapple>(stage_OnGrappleHooked);
            stage.OnWeaponShoot -= new Action<Stage, Player, Weapon.WeaponTypes>(stage_OnWeaponShoot);

            // Each sound object is disposed only if it exists, so a scene whose constructor did
            // not finish can still be disposed.
            if (pickupSound != null)
                pickupSound.Dispose();
            if (pickupScoreSound != null)
                pickupScoreSound.Dispose();
            if (pickupSandClockSound != null)
                pickupSandClockSound.Dispose();
            if (pickupClockSound != null)
                pickupClockSound.Dispose();
            if (pickupShieldSound != null)
                pickupShieldSound.Dispose();
            if (ballPopSound != null)
                ballPopSound.Dispose();
            if (weaponShoot != null)
                weaponShoot.Dispose();
            if (weaponMachineGun != null)
                weaponMachineGun.Dispose();
            if (weaponShotGun != null)
                weaponShotGun.Dispose();
            if (weaponHooked != null)
                weaponHooked.Dispose();
            if (weaponHarpoonRemoved != null)
                weaponHarpoonRemoved.Dispose();
            if (blockBreakSound != null)
                blockBreakSound.Dispose();
            if (deathSound != null)
                deathSound.Dispose();
            if (ghostBurstSound != null)
                ghostBurstSound.Dispose();
            if (timeSlowSound != null)
                timeSlowSound.Dispose();
            if (slowdownSound != null)
                slowdownSound.Dispose();
            if (appearSound != null)
                appearSound.Dispose();
            if (helicopterHitSound != null)
                helicopterHitSound.Dispose();
            if (explosionSound != null)
                explosionSound.Dispose();
            if (ghostMumbleSound != null)
                ghostMumbleSound.Dispose();
            if (ghostPreBurstSound != null)
                ghostPreBurstSound.Dispose();
            if (ballMetalPopSound != null)
                ballMetalPopSound.Dispose();

            // Cleared only after all handlers are detached, since those handlers read the stage.
            stage = null;
            // Base disposal runs last, after the scene's own sounds are disposed.
            base.Dispose();
        }
    }
}
