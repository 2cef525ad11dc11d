using Quasar.GameUtils.Sections;
using AvatarPanic.Scenes;

namespace AvatarPanic.Sections
{
    /// <summary>
    /// Extra section shown behind the menus with the animated background scene. There is one
    /// instance, removed and added again as the menus change.
    /// </summary>
    class BGSection : GameSection
    {
        /// <summary>
        /// Not a menu id: this section is only ever an extra section.
        /// </summary>
        public const int ID = 20;

        static BGSection instance;

        public static BGSection Instance
        {
            get
            {
                if (instance == null)
                    instance = new BGSection();
                return instance;
            }
        }

        BGSection()
            : base(ID)
        {
        }

        protected override void initScenes()
        {
            AddScene(BGScene.Instance, true);
            base.initScenes();
        }
    }
}
