using System;
using UnityEngine;

/// <summary>
/// Tiled sprite is a textured fill -- usually used for backgrounds.
/// </summary>

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
    /// <summary>
    /// Overriding only the type turns the inherited sliced sprite into a tiled fill.
    /// </summary>
    public override Type type { get { return Type.Tiled; } }
}
