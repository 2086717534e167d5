/*
 * Holds the inspector-set list of tile looks that Tile reads by index, reached through the static
 * Instance assigned in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TileStyle
{
    public int Number;
    public string Mark;
    public Sprite TileImageSprite;
    public Color32 TileColor;
    public Sprite MarkedCellImageSprite;
    public Color32 MarkedCellColor;
}

public class TileStyleHolder : MonoBehaviour
{
    public TileStyle[] TileStyles;

    public static TileStyleHolder Instance;

    private void Awake()
	{
        Instance = this;
    }
}
