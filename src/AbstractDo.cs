/*
 * Base for the player's selectable map actions. Each hook defaults to doing nothing or returning
 * null, so a subclass overrides only what it uses, such as OnSelect for a tile selection or
 * Activate and Deactivate for an overlay. Fields are filled by injection.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;

public abstract class AbstractDo : ScriptableObject {
  [Inject] protected InputManager inputManager;
  [Inject] protected TileManager tileManager;
  [Inject] protected Signal.SoundEvent soundEvent;
  [Inject] protected CursorRepo cursorRepo;
  /// <summary>
  /// May stay null, so every override that touches the overlay checks it first.
  /// </summary>
  [InjectOptional] protected BuildableOverlay buildableOverlay;

  public virtual void UpdateBlueprint (GameObject blueprint) {
    
  }

  public virtual GameObject CreateCursorObject () {
    return null;
  }
  
  public virtual void UpdateBlueprintPosition(GameObject blueprint, Vector3 pos) {
  }

  public virtual void OnSelect (GameObject objects, IEnumerable<Tile> tiles) {
  }
  
  public virtual string IconName () {
    return null;
  }

  public virtual IEnumerable<GameObject> CreateMarkersFor(Rect rect) {
    return null;
  }
  public virtual IEnumerable<GameObject> CreateMarkersFor(Vector3 pos) {
    return null;
  }

  public virtual string ButtonID() {
    return null;
  }

  public virtual Texture2D CursorIcon() {
    return cursorRepo.normal;
  }

  public virtual Texture2D Icon () {
    // Looks the name up under icons/ in Resources; for example "Mine" loads icons/Mine.
    if (IconName() != null) {
      return Resources.Load<Texture2D>("icons/" + IconName());
    } else {
      return null;
    }
  }
  public virtual void Activate () {}
  public virtual void Deactivate () {}

  internal virtual bool CloseAfterClick() {
    return false;
  }

}
