/*
 * Base for enemies: puts every enemy fixture in collision category Cat9 with a fixed mask, lets
 * the stage release an enemy by disabling its body once, and maps each EnemyTypes value to the
 * matching enemy class and parameter class.
 */
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Quasar.Global;
using AvatarPanic.Logic.Stage.Enemies;

namespace AvatarPanic.Logic.Stage
{
    class Enemy : Entity
    {
        public enum EnemyTypes
        {
            Ghost = 0,
            Helicopter = 1,
            Ufo = 2,
        }

        /// <summary>
        /// Set once by Release and never cleared here.
        /// </summary>
        private bool released = false;

        public bool Released
        {
            get
            {
                return released;
            }
        }

        protected Enemy(Stage stage, Vector2 size)
            : base(stage, size)
        {
        }
        
        protected override void InitPhysics(World world, Vector2 size)
        {
            base.InitPhysics(world, size);

            entityFixture.CollisionFilter.CollisionCategories = Category.Cat9;
            // Subclasses can overwrite this mask after calling the base method, as HelicopterEnemy
            // does.
            entityFixture.CollisionFilter.CollidesWith =
                 Category.Cat1 |
                 Category.Cat2 |  // Player
                 Category.Cat3 |
                 Category.Cat5 |
                 Category.Cat7;
        }
        
        /// <summary>
        /// Repeated calls do nothing; a released enemy's body no longer takes part in the
        /// simulation.
        /// </summary>
        public void Release()
        {
            if (!released)
            {
                entityBody.Enabled = false;
                released = true;
            }
        }

        /// <summary>
        /// Returns null for any value outside the three cases, such as an integer cast to
        /// EnemyTypes.
        /// </summary>
        public static Enemy Create(Stage stage, LevelDefinition.EnemyData e)
        {
            switch (e.type)
            {
                case EnemyTypes.Ghost:
                    return new GhostEnemy(stage, e);
                case EnemyTypes.Helicopter:
                    return new HelicopterEnemy(stage, e);
                case EnemyTypes.Ufo:
                    return new UFOEnemy(stage, e);
            }

            return null;
        }

        /// <summary>
        /// Uses the same mapping as Create, but builds the parameter object whose Parse reads an
        /// XElement.
        /// </summary>
        public static LevelDefinition.IEnemyParameters CreateParameters(EnemyTypes type)
        {
            switch (type)
            {
                case EnemyTypes.Ghost:
                    return new GhostEnemy.GhostParameters();
                case EnemyTypes.Helicopter:
                    return new HelicopterEnemy.HelicopterParameters();
                case EnemyTypes.Ufo:
                    return new UFOEnemy.UFOParameters();
            }

            return null;
        }

    }
}
