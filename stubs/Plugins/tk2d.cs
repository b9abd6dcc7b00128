// Stand-in for 2D Toolkit (tk2d), the sprite plug-in: the types the game's framework files name.
// The table's part adds the members its files use.
public partial class tk2dSpriteCollectionData : UnityEngine.MonoBehaviour { }
