using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SolnoVo
{
	/// <summary>
	/// Fixed pool of flares that are reused, never added or removed. exists marks live ones.
	/// </summary>
	public class FlareManager : DrawableGameComponent
    {
    protected List<Flare> objects;
    protected int maxObjects;
    protected Texture2D theTexture;

    public FlareManager(Game game, ref Texture2D inputTexture, int inputMaxObjects)
      : base(game)
    {
      this.theTexture = inputTexture;
      maxObjects = inputMaxObjects;
      objects = new List<Flare>(inputMaxObjects);

      while (objects.Count < maxObjects)
      {
        Flare flare = new Flare(base.Game, ref theTexture);
        flare.Initialize();
        objects.Add(flare);
        // Index always matches the position in the list.
        flare.Index = objects.Count - 1; //So that the objects know where they are
      }
    }

    public override void Initialize()
    {
      for (int i = 0; i < objects.Count; i++)
      {
        objects[i].Initialize();
      }
      base.Initialize();
    }

    //Helper function to pick the first object that is not doing anything
    private int FindUsableObject()
    {
      for (int i = 0; i < objects.Count; i++)
      {
        if (objects[i].exists == false)
        {
          return i;
        }
      }
      return -1;
    }
    /// <summary>
    /// When every flare is in use the request is dropped, and the caller is not told.
    /// </summary>
    public void addFlare(Vector2 startPosition, float startRotation, PlayerIndex playerIndex)
    {
      int i = FindUsableObject();
      if (i != -1)
      {
        objects[i].ReInit(startPosition, startRotation, playerIndex);
        // Index is set again on reuse so it keeps matching the slot.
        objects[i].Index = i;
      }
    }
    

    public void Reset()
    {
      for (int i = 0; i < objects.Count; i++)
      {
        // Frees each burning flare and its light. The other state stays until the next ReInit.
        objects[i].destroyObject();
      }
    }

    public override void Update(GameTime gameTime)
    {
      for (int i = 0; i < objects.Count; i++)
      {

        // A flare at zero life is removed before the exists check, so it gets no Update this
        // frame.
        if (objects[i].life <= 0)
        {
          objects[i].destroyObject();
        }
        if (objects[i].exists)                             //If this one's exists is set
        {
          objects[i].Update(gameTime);                //Update it!
        }
      }
      base.Update(gameTime);
    }

    /// <summary>
    /// The whole pool, free slots included. Callers need to check exists.
    /// </summary>
    public List<Flare> AllObjects
    {
      get { return objects; }
    }
    //Returns the number of flares that are still available
    public int flaresLeft()
    {
      // Pool size minus live flares. A pool of 5 with 2 live gives 3. Never below 0.
      int Count = maxObjects;

      for (int i = 0; i < objects.Count; i++)
      {
        if (objects[i].exists)       //If this one's exists is set
        {
          Count--;                            //Then decrement the count
        }
      }
      if (Count < 0)
        return 0;
      return Count;
    }

    public override void Draw(GameTime gameTime)
    {
      for (int i = 0; i < objects.Count; i++)
      {
        if (objects[i].exists)
        {
          objects[i].Draw(gameTime);
        }
      }
      base.Draw(gameTime);
    }
    public void DrawShadow()
    {
        for (int i = 0; i < objects.Count; i++)
        {
          if (objects[i].exists)
          {
            objects[i].DrawShadow();
          }
        }
      }
    }
}
