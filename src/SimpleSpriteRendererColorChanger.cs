/*
 * Tints every material of a sprite renderer to a set color.
 */
using UnityEngine;
using Magic.Visual;

public class SimpleSpriteRendererColorChanger : MagicBehavior, IColor
{
  public SpriteRenderer spriteRenderer;

  public Color myColor
  {
    get => spriteRenderer.material.color;
    set
    {
      Color col = value;

      // Setting pure white makes the sprite fully transparent instead of white.
      if (col == Color.white)
        col.a = 0.0f;

      for (int i = 0; i < spriteRenderer.materials.Length; i++)
        spriteRenderer.materials[i].color = col;
    }
  }

  protected override void LinkAllDependencies() { }
}
