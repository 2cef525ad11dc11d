/*
 * Builds a shared background scene on first access to Instance. It has one white light, a BGCamera
 * and one of three background element sets picked at random. The engine's dispose handler disposes
 * the scene and clears the instance, so the next Instance access builds a new scene with a fresh
 * random pick.
 */
using System;
using Quasar;
using Quasar.Elements;
using Microsoft.Xna.Framework;
using AvatarPanic.Items;
using Quasar.Global;

namespace AvatarPanic.Scenes
{
    class BGScene : Scene
    {
        private static BGScene instance;
        public static BGScene Instance
        {
            get 
            {
                if (instance == null)
                    instance = new BGScene(); 
                return instance;
            }
        }

        private void OnDispose()
        {
            Dispose();
            instance = null;
        }

        Camera camera;

        private BGScene()
        {
            Engine.RegisterDisposeHandler(OnDispose);

            Light l = new Light();
            // Ambient and diffuse are both full white, so the light leaves background colours
            // unchanged.
            l.Ambient = l.Diffuse = new Vector3(1);
            l.Transform.Translation = new Vector3(10, 10, 10);
            
            addLight(l);

            camera = new BGCamera();
            Camera = camera;
            Add(Camera);


            // If loading throws, the exception is dropped and the scene keeps only its light and
            // camera.
            try
            {
                // Next(3) yields 0, 1 or 2, so the default case is never reached.
                switch (GameMath.Random.Next(3))
                {
                    case 0:
                        Add(ElementLoader.Load("Scenes/SpaceBGScene"));
                        break;
                    case 1:
                        Add(ElementLoader.Load("Scenes/SandBGScene"));
                        break;
                    case 2:
                        Add(ElementLoader.Load("Scenes/SnowBGScene"));
                        break;

                    default:
                        break;

                }
            }
            catch (Exception)
            {
            }
            
        }

        public override void Update()
        {
            base.Update();
        }

       

    }
}
