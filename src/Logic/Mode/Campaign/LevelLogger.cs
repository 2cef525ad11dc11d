/*
 * Keeps per-level campaign statistics and stores them as XML in the game's storage container. The
 * constructor loads any earlier log. StartStage picks or creates the record for a level, counts an
 * attempt and hooks stage events that add shots, power-ups, score, destroyed balls and lost lives
 * to that record. EndStage unhooks those handlers, adds the stage time and any completion, then
 * saves. The two calls must come in pairs on the same stage, because the handlers write into the
 * record that EndStage clears.
 */
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.GameUtils.Storage;
using Microsoft.Xna.Framework.Storage;

namespace AvatarPanic.Logic.Mode.Campaign
{
    class LevelLogger
    {
        const string FILENAME = "level_log.xml";

        /// <summary>
        /// Counters for one level, summed over all attempts; the two dictionaries count by power-up
        /// type and by grapple type.
        /// </summary>
        class LevelData
        {
            public Dictionary<Grapple.GrappleTypes, int> shots = new Dictionary<Grapple.GrappleTypes, int>();
            public Dictionary<PowerUp.PowerUpTypes, int> pickedPowerUps = new Dictionary<PowerUp.PowerUpTypes, int>();

            public int attempts;
            public int completed;
            public int livesLost;
            /// <summary>
            /// Summed from Stage.Timer.TotalTime at each EndStage.
            /// </summary>
            public long totalTime;
            public int ballsHit;
            public long totalScore;
            public int level;

            /// <summary>
            /// A type not yet seen is added at 0 and then set to 1; each later pick adds one.
            /// </summary>
            public void IncPowerUp(PowerUp.PowerUpTypes p)
            {
                int count;
                if (!pickedPowerUps.TryGetValue(p, out count))
                {
                    count = 0;
                    pickedPowerUps.Add(p, count);
                }
                pickedPowerUps[p] = count + 1;
            }

            /// <summary>
            /// Counts the same way as IncPowerUp, but by grapple type.
            /// </summary>
            public void IncShot(Grapple.GrappleTypes p)
            {
                int count;
                if (!shots.TryGetValue(p, out count))
                {
                    count = 0;
                    shots.Add(p, count);
                }
                shots[p] = count + 1;
            }
        }

        /// <summary>
        /// Keyed by level number. It holds both the loaded records and levels first played this
        /// session, and every save writes all of it.
        /// </summary>
        Dictionary<int, LevelData> levelsData = new Dictionary<int, LevelData>();

        /// <summary>
        /// Non-null only between StartStage and EndStage.
        /// </summary>
        LevelData currentLevelData;

        /// <summary>
        /// Loading starts as soon as the logger is built.
        /// </summary>
        public LevelLogger()
        {
            Load();
        }

        private void Load()
        {
            StorageManager.Instance.Exec(LoadData);
        }
        private void LoadData(StorageContainer container, object parameters)
        {
            // With no container or no saved file, the log starts empty.
            if (container != null && container.FileExists(FILENAME))
            {
                using (Stream stream = container.OpenFile(FILENAME, FileMode.Open))
                {
                    XDocument doc = XDocument.Load(stream);

                    // Each child of the root is one level record.
                    foreach (XElement levelElem in doc.Root.Elements())
                    {
                        LevelData levelData = new LevelData();
                        levelData.level = levelElem.ParseIntAttribute("level");
                        levelData.attempts = levelElem.ParseIntAttribute("attempts");
                        levelData.ballsHit = levelElem.ParseIntAttribute("ballsHit");
                        levelData.livesLost = levelElem.ParseIntAttribute("livesLost");
                        levelData.totalTime = levelElem.ParseLongAttribute("totalTime");
                        levelData.totalScore = levelElem.ParseLongAttribute("totalScore");
                        levelData.completed = levelElem.ParseIntAttribute("completed");

                        
                        foreach (XElement powerUps in levelElem.Elements("PowerUp"))
                        {
                            PowerUp.PowerUpTypes p = (PowerUp.PowerUpTypes)powerUps.ParseIntAttribute("type");
                            int count = powerUps.ParseIntAttribute("count");

                            // Dictionary.Add throws on a repeated type or level number, so a file
                            // containing duplicates stops loading.
                            levelData.pickedPowerUps.Add(p, count);
                        }

                        foreach (XElement shots in levelElem.Elements("Shots"))
                        {
                            Grapple.GrappleTypes type = (Grapple.GrappleTypes)shots.ParseIntAttribute("type");
                            int count = shots.ParseIntAttribute("count");

                            levelData.shots.Add(type, count);
                        }

                        levelsData.Add(levelData.level, levelData);
                    }
                }
            }
        }

        public void StartStage(Stage.Stage stage, int level)
        {
            // Reuses the stored record, so repeated plays of a level add to the same counts.
            if (!levelsData.TryGetValue(level, out currentLevelData))
            {
                currentLevelData = new LevelData();
                currentLevelData.level = level;
                levelsData.Add(level, currentLevelData);
            }

            // The handlers stay attached until EndStage. Calling StartStage twice without EndStage
            // would attach them twice and double every count.
            stage.OnGetScore += stage_OnGetScore;
            stage.OnPlayerDead += stage_OnPlayerDead;
            stage.OnBallDestroyed += stage_OnBallDestroyed;
            stage.OnPowerUpPickedUp += stage_OnPowerUpPickedUp;
            stage.OnGrappleSpawn += stage_OnGrappleSpawn;
            currentLevelData.attempts++;
        }

        void stage_OnGrappleSpawn(Stage.Stage arg1, Grapple arg2)
        {
            currentLevelData.IncShot(arg2.GrappleType);
        }

        /// <summary>
        /// wonLevel only adds to completed; the attempt was already counted at StartStage.
        /// </summary>
        public void EndStage(Stage.Stage stage, bool wonLevel)
        {
            stage.OnGetScore -= stage_OnGetScore;
            stage.OnPlayerDead -= stage_OnPlayerDead;
            stage.OnBallDestroyed -= stage_OnBallDestroyed;
            stage.OnPowerUpPickedUp -= stage_OnPowerUpPickedUp;
            stage.OnGrappleSpawn -= stage_OnGrappleSpawn;

            // Adds this attempt's timer total, whether the level was won or lost.
            currentLevelData.totalTime += stage.Timer.TotalTime;
            if (wonLevel)
                currentLevelData.completed++;

            // Cleared only after the handlers are removed, so no handler sees it as null.
            currentLevelData = null;
            Save();
        }

        void stage_OnGetScore(Stage.Stage arg1, Player player, Vector2 position, int score)
        {
            // Counts score from every player together, not per player.
            currentLevelData.totalScore += score;
        }
        void stage_OnPowerUpPickedUp(Stage.Stage stage, Player player, PowerUp powerUp)
        {
            currentLevelData.IncPowerUp(powerUp.PowerUpType);
        }
        void stage_OnBallDestroyed(Stage.Stage arg1, Ball arg2)
        {
            currentLevelData.ballsHit++;
        }
        void stage_OnPlayerDead(Stage.Stage arg1, Player arg2)
        {
            currentLevelData.livesLost++;
        }
        private void Save()
        {
            StorageManager.Instance.Post(SaveData);
        }

        private void SaveData(StorageContainer container, object parameters)
        {
            // Without a container nothing is written, and the counts stay only in memory.
            if (container != null)
            {
                XDocument doc = new XDocument();

                XElement root = new XElement("Stats");
                doc.Add(root);

                // The element and attribute names here must match the ones LoadData reads.
                foreach (var l in levelsData)
                {
                    XElement level = new XElement("Level");
                    level.SetIntAttribute("level", l.Value.level);
                    level.SetIntAttribute("attempts", l.Value.attempts);
                    level.SetLongAttribute("totalTime", l.Value.totalTime);
                    level.SetLongAttribute("totalScore", l.Value.totalScore);
                    level.SetIntAttribute("ballsHit", l.Value.ballsHit);
                    level.SetIntAttribute("livesLost", l.Value.livesLost);
                    level.SetIntAttribute("completed", l.Value.completed);

                    foreach (var s in l.Value.pickedPowerUps)
                    {
                        XElement powerUps = new XElement("PowerUp");
                        powerUps.SetIntAttribute("type", (int)s.Key);
                        powerUps.SetIntAttribute("count", s.Value);
                        level.Add(powerUps);
                    }

                    foreach (var s in l.Value.shots)
                    {
                        XElement shots = new XElement("Shots");
                        shots.SetIntAttribute("type", (int)s.Key);
                        shots.SetIntAttribute("count", s.Value);
                        level.Add(shots);
                    }
                    root.Add(level);
                }

                // FileMode.Create replaces any earlier log with the full current set.
                using (Stream stream = container.OpenFile(FILENAME, FileMode.Create))
                {
                    doc.Save(stream);
                }
            }
        }
    }
}
