using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SolnoVo
{
	/// <summary>
	/// Manages the pool of rocket towers.
	/// </summary>
	
  public class RocketTowerManager : DrawableGameComponent
    {
    /// <summary>
    /// Fixed pool built once. Towers are reused and never added or removed. exists marks which ones
    /// are live.
    /// </summary>
    protected List<RocketTower> objects;
    protected int maxObjects;
    protected Texture2D theTexture;

    public RocketTowerManager(Game game, ref Texture2D inputTexture, int inputMaxObjects)
      : base(game)
    {
      this.theTexture = inputTexture;
      maxObjects = inputMaxObjects;
      objects = new List<RocketTower>(inputMaxObjects);

      while (objects.Count < maxObjects)
      {
        RocketTower tower = new RocketTower(base.Game, ref theTexture);
        tower.Initialize();
        objects.Add(tower);
        // Index always matches the position in the list.
        tower.Index = objects.Count - 1; //So that the objects know where they are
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
      // Returns the first free slot, or -1 when every tower is in use.
      for (int i = 0; i < objects.Count; i++)
      {
        if (objects[i].exists == false)
        {
          return i;
        }
      }
      return -1;
    }
    //Tooltip: did you build a rocket?
    private void queueTooltip()
    {

      RoundManager roundManager = (RoundManager)base.Game.Services.GetService(typeof(RoundManager));
      roundManager.firstRocketTowerBuilt = true;
    }

    public bool addTower(Vector2 startPosition, float startRotation, PlayerIndex playerOwner, bool isReserved, bool isPlayerSpawned)
    {
      // Sets the tooltip flag even when the pool is full and no tower is added.
      if (isPlayerSpawned)
      {
        queueTooltip();
      }
      int i = FindUsableObject();
      // Returns false only when no free slot exists.
      if (i != -1)
      {
        objects[i].ReInit(startPosition, startRotation, playerOwner, isReserved, isPlayerSpawned);
        objects[i].Index = i;
      }
      else
        return false;

      return true;
    }


    public void Reset()
    {
      for (int i = 0; i < objects.Count; i++)
      {
        // Only marks towers free. Their other state stays until the next ReInit.
        objects[i].exists = false;
      }
    }

    public override void Update(GameTime gameTime)
    {
      for (int i = 0; i < objects.Count; i++)
      {

        // A tower at zero life is removed before the exists check, so it gets no Update this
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
    public List<RocketTower> AllObjects
    {
      get { return objects; }
    }
    //Returns the number of player-built, unreserved towers that exist at the moment
    public int NumExistingObjects()
    {
      int Count = 0;

      for (int i = 0; i < objects.Count; i++)
      {
        // Reserved towers and towers not built by a player are left out of the count.
        if (objects[i].exists && objects[i].isReserved == false && objects[i].isPlayerSpawned == true)       //If this one's exists is set
        {
          Count++;                            //Then increment the count
        }
      }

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

    public void DrawGround(GameTime gameTime)
    {

      for (int i = 0; i < objects.Count; i++)
      {
        if (objects[i].exists)
        {
          objects[i].DrawGround(gameTime);
        }
      }
    }

    //Called once per frame to draw the HUD for all towers
    public void DrawHUD(GameTime gameTime)
    {

      for (int i = 0; i < objects.Count; i++)
      {
        if (objects[i].exists)
        {
          objects[i].DrawHUD(gameTime);
        }
      }
    }
    }
}
