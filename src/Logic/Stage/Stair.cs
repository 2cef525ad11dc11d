/*
 * Builds a static physics body for a stair whose only collision shape is a thin strip along its
 * top, and lets single players pass through that strip on demand. Attach makes the strip ignore
 * one player's fixture and refilters contacts that already exist. Detach restores collision at
 * once, or queues the player in restorePending while they still overlap the strip. Update then
 * restores queued players once enough timer time has passed and they have left the strip. The
 * stage's World must exist before construction.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;

namespace AvatarPanic.Logic.Stage
{
  class Stair : IDisposable
  {
    private LevelDefinition.StairData stairData;
    private AvatarPanic.Logic.Stage.Stage stage;
    
    /// <summary>
    /// Players whose collision restore is deferred, each paired with the timer value taken at
    /// Detach; an entry stays until Update restores it or Attach cancels it.
    /// </summary>
    private List<KeyValuePair<Player, long>> restorePending = new List<KeyValuePair<Player, long>>(2);

    private Body entityBody;
    private bool released;
    private Vector2 position;
    private Vector2 size;
    private Vector2 topPosition;
    private Vector2 topSize;

    private Fixture entityFixture;

    public bool HasSolidTop
    {
      get { return this.stairData.solidTop; }
    }
    public bool Released
    {
      get { return this.released; }
    }
    public Vector2 Position
    {
      get { return this.position; }
    }
    public Vector2 Size
    {
      get { return this.size; }
    }
    public Vector2 ThresholdSize
    {
      // Size with 0.2 added to the height.
      get { return new Vector2(this.size.X, this.size.Y + 0.2f); }
    }
    public Vector3 WorldPosition
    {
      get { return Stage.WorldPosition(this.Position); }
    }

    public float HighestHeight
    {
      get { return this.position.Y + (this.size.Y * 0.5f); }
    }
    public float LowestHeight
    {
      get { return this.position.Y - (this.size.Y * 0.5f); }
    }

    #region Constructors
    public Stair(AvatarPanic.Logic.Stage.Stage stage, LevelDefinition.StairData data)
    {
      this.stage = stage;
      this.position = data.position;
      this.size = new Vector2(GameGlobals.StairWidth, data.Height);
      this.stairData = data;
      InitPhysics(stage.World);
    }
    #endregion

    #region Physics
    /// <summary>
    /// The polygon spans the full stair width but only StairTopHeight down from the top edge; for
    /// Height 4 its local y runs from 2 to 2 - StairTopHeight, so the rest of the stair has no
    /// shape.
    /// </summary>
    private void InitPhysics(World world)
    {
      this.entityBody = BodyFactory.CreateBody(world, Vector2.Zero);
      this.entityBody.FixedRotation = true;
      this.entityBody.BodyType = BodyType.Static;
      this.entityBody.SleepingAllowed = false;
      this.entityBody.LinearDamping = 0;
      this.entityBody.IgnoreGravity = true;

      FarseerPhysics.Common.Vertices vertices = new FarseerPhysics.Common.Vertices(4);
      float scaleX = GameGlobals.StairWidth;
      float scaleY = this.stairData.Height;
      vertices.Add(new Vector2(-scaleX * 0.5f, scaleY * 0.5f));
      vertices.Add(new Vector2(-scaleX * 0.5f, scaleY * 0.5f - GameGlobals.StairTopHeight));
      vertices.Add(new Vector2(+scaleX * 0.5f, scaleY * 0.5f - GameGlobals.StairTopHeight));
      vertices.Add(new Vector2(+scaleX * 0.5f, scaleY * 0.5f));

      this.topPosition = new Vector2(this.position.X, this.position.Y + scaleY * 0.5f - 0.25f);
      this.topSize = new Vector2(scaleX, GameGlobals.StairTopHeight);
      this.entityFixture = FixtureFactory.CreatePolygon(vertices, 1, this.entityBody, this);
      // Every stair is in Cat6, and solid-top stairs also join Cat7; the fixture collides only
      // with the categories set in CollidesWith.
      this.entityFixture.CollisionFilter.CollisionCategories = Category.Cat6;
      if (this.stairData.solidTop)
      {
        this.entityFixture.CollisionFilter.CollisionCategories |= Category.Cat7;
      }
      this.entityFixture.CollisionFilter.CollidesWith = (Category.Cat1 | Category.Cat2 | Category.Cat3 | Category.Cat4 | Category.Cat8 | Category.Cat9);
      this.entityFixture.IsSensor = false;
      this.entityBody.Position = this.stairData.position;
      
      this.entityBody.Position = this.stairData.position;
    }
    public void Attach(Player p)
    {
      // Ignoring the player's fixture stops new contacts, but a contact that already exists must
      // be flagged for refiltering, which CheckCurrentCollisions does.
      this.entityFixture.CollisionFilter.IgnoreCollisionWith(p.Fixture);
      CheckCurrentCollisions(p);
      // Cancels any pending restore for this player so that Update won't re-enable collision
      // during the attach; i-- keeps the index on the element that shifted into the removed slot.
      for (int i = 0; i < restorePending.Count; i++)
      {
        if (restorePending[i].Key == p)
          restorePending.RemoveAt(i--);
      }
    }

    private void CheckCurrentCollisions(Player p)
    {
      for (ContactEdge edge = this.entityBody.ContactList; edge != null; edge = edge.Next)
      {
        Contact c = edge.Contact;
        if ((c.FixtureA == this.entityFixture && c.FixtureB == p.Fixture) ||
            (c.FixtureB == this.entityFixture && c.FixtureA == p.Fixture))
          c.FlagForFiltering();
      }
    }

    private bool IsCollidingWithPlayer(Player p)
    {

      // Both boxes are built from a lower corner: the strip from topPosition minus half of
      // topSize, the player from its position minus half its width only, so the player box rises
      // PlayerSize.Y above p.Position.
      FarseerPhysics.Collision.AABB a = new FarseerPhysics.Collision.AABB(this.topSize.X, this.topSize.Y, this.topPosition - (this.topSize * 0.5f));
      FarseerPhysics.Collision.AABB b = new FarseerPhysics.Collision.AABB(GameGlobals.PlayerSize.X, GameGlobals.PlayerSize.Y, p.Position - new Vector2(GameGlobals.PlayerSize.X * 0.5f, 0));
      return FarseerPhysics.Collision.AABB.TestOverlap(ref a, ref b);
    }

    public void Update()
    {
      for (int i = 0; i < restorePending.Count; i++)
      {
        // A queued restore waits more than 10 timer units and then keeps waiting until the player
        // no longer overlaps the strip.
        if (this.stage.Timer.TimeSince(restorePending[i].Value) > 10)
        {
          if (!IsCollidingWithPlayer(restorePending[i].Key))
          {
            this.entityFixture.CollisionFilter.RestoreCollisionWith(restorePending[i].Key.Fixture);
            // Toggling Enabled off and on makes Farseer drop and rebuild the body's contacts, so
            // the restored filter takes effect.
            this.entityBody.Enabled = false;
            this.entityBody.Enabled = true;
            this.restorePending.RemoveAt(i--);
          }
        }
      }
    }
    public void Detach(Player p)
    {
      // A player still overlapping the strip is queued with the current TotalTime and left to
      // Update; otherwise collision is restored and contacts are rebuilt now.
      if (IsCollidingWithPlayer(p))
      {
        this.restorePending.Add(new KeyValuePair<Player, long>(p, this.stage.Timer.TotalTime));
      }
      else
      {
        this.entityFixture.CollisionFilter.RestoreCollisionWith(p.Fixture);
        this.entityBody.Enabled = false;
        this.entityBody.Enabled = true;
      }
    }
    #endregion
    #region IDisposable Members

    public void Dispose()
    {
      // A second call finds the body null and only clears the fixture reference again.
      if (this.entityBody != null)
      {
        this.entityBody.Dispose();
        this.entityBody = null;
      }
      this.entityFixture = null;
    }

    #endregion
  }
}
