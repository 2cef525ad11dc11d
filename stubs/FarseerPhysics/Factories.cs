// Stand-in for the FarseerPhysics library: factories for bodies and polygon fixtures.
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    /// <summary>
    /// Creates bodies.
    /// </summary>
    public static class BodyFactory
    {
        /// <summary>Creates an enabled static body at the origin.</summary>
        public static Body CreateBody(World world)
        {
            return CreateBody(world, Vector2.Zero);
        }

        /// <summary>Creates an enabled static body at the given position.</summary>
        public static Body CreateBody(World world, Vector2 position)
        {
            Body body = new Body(world);
            body.Position = position;
            world.Bodies.Add(body);
            world.PairsDirty = true;
            return body;
        }
    }

    /// <summary>
    /// Creates polygon fixtures.
    /// </summary>
    public static class FixtureFactory
    {
        /// <summary>Adds a polygon with a copy of the vertices, in the given order.</summary>
        public static Fixture CreatePolygon(Vertices vertices, float density, Body body)
        {
            return CreatePolygon(vertices, density, body, null);
        }

        /// <summary>Adds a polygon with a copy of the vertices and the given user data.</summary>
        public static Fixture CreatePolygon(Vertices vertices, float density, Body body, object userData)
        {
            Fixture fixture = new Fixture(body, new PolygonShape(new Vertices(vertices), density));
            fixture.UserData = userData;
            body.AddFixture(fixture);
            return fixture;
        }

        /// <summary>Adds a width x height box centred at offset (body coordinates).</summary>
        public static Fixture CreateRectangle(float width, float height, float density, Vector2 offset, Body body)
        {
            Vertices vertices = new Vertices(4);
            vertices.Add(offset + new Vector2(-width * 0.5f, -height * 0.5f));
            vertices.Add(offset + new Vector2(width * 0.5f, -height * 0.5f));
            vertices.Add(offset + new Vector2(width * 0.5f, height * 0.5f));
            vertices.Add(offset + new Vector2(-width * 0.5f, height * 0.5f));
            return CreatePolygon(vertices, density, body);
        }
    }
}
