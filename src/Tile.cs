/*
 * Drives one board cell's look and Unity tag from an integer code written to Number. The setter
 * branches on the cell's current tag. Fixed-type cells (static tile, the four triangle arrows,
 * stop points) fall back to their own code when given 0. Otherwise they show the new code's style
 * with their own marker on top. All other cells are retagged from the code by TagTile. ApplyStyle
 * turns a code into an index into TileStyleHolder's style array, and ApplyStyleFromHolder copies
 * that entry onto the tile image and its MarkedCell child.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tile : MonoBehaviour
{
    /// <summary>
    /// Board row and column; read here only to pick the chequered wall colour in ApplyStyle.
    /// </summary>
    public int indRow;
    public int indCol;

	/// <summary>
	/// Fully transparent colour, used to hide StateMark when a fixed-type cell goes back to its own
	/// code.
	/// </summary>
	Color32 transparent = new Color32(0,0,0,0);
	
	private int number;
    static Dictionary<string, int> de;
	
    public Image TileImage
	{
		get;set;
	}

    public Image MarkedCellImage
    {
        get; set;
    }

    public Image StateMark
    {
        get; set;
    }

    public Animator Anim
    {
        get; set;
    }

    /// <summary>
    /// The value that reads back can differ from the one assigned: 0 written to a fixed-type cell
    /// becomes that cell's own code, so 0 on a ▲ cell reads back as -5. Awake must have run first,
    /// since every branch uses the Image references it fetches.
    /// </summary>
    public int Number
    {
        get
        {
            return number;
        }
        set
        {
            number = value;

            switch (tag)
            {
                // Static cell: 0 restores code -9 and clears the marker. Any other code shows that
                // code's style and then tints the tile with style 10's marked-cell colour, so the
                // cell still reads as static. The tag is never changed here.
                case "Static Tile":
                    if(number == 0)
                    {
                        number = -9;//※
                        ApplyStyle(number);

                        StateMark.sprite = null;
                        StateMark.color = transparent;
                    }
                    else
                    {
                        ApplyStyle(number);   
                        if(number != -9)
                        {
                            TileImage.color = TileStyleHolder.Instance.TileStyles[10].MarkedCellColor;
                        }
                    }
                    break;
                // Arrow cell (code -5, style 6) follows the static-cell pattern. A foreign code
                // also puts style 6's arrow sprite into StateMark, coloured with style 0's
                // marked-cell colour. The ▼, ◄ and ► cases repeat this with codes -6 to -8 and
                // styles 7 to 9.
                case "▲":
                    if (number == 0)
                    {
                        number = -5;//▲
                        ApplyStyle(number);

                        StateMark.sprite = null;
                        StateMark.color = transparent;
                    }
                    else
                    {
                        ApplyStyle(number);
                        if (number != -5)
                        {
                            TileImage.color = TileStyleHolder.Instance.TileStyles[6].MarkedCellColor;
                            StateMark.sprite = TileStyleHolder.Instance.TileStyles[6].MarkedCellImageSprite;
                            StateMark.color = TileStyleHolder.Instance.TileStyles[0].MarkedCellColor;
                        }
                    }
                    break;
                case "▼":
                    if (number == 0)
                    {
                        number = -6;//▼
                        ApplyStyle(number);

                        StateMark.sprite = null;
                        StateMark.color = transparent;
                    }
                    else
                    {
                        ApplyStyle(number);
                        if (number != -6)
                        {
                            TileImage.color = TileStyleHolder.Instance.TileStyles[7].MarkedCellColor;
                            StateMark.sprite = TileStyleHolder.Instance.TileStyles[7].MarkedCellImageSprite;
                            StateMark.color = TileStyleHolder.Instance.TileStyles[0].MarkedCellColor;
                        }
                    }
                    break;
                case "◄":
                    if (number == 0)
                    {
                        number = -7;//◄
                        ApplyStyle(number);

                        StateMark.sprite = null;
                        StateMark.color = transparent;
                    }
                    else
                    {
                        ApplyStyle(number);
                        if (number != -7)
                        {
                            TileImage.color = TileStyleHolder.Instance.TileStyles[8].MarkedCellColor;
                            StateMark.sprite = TileStyleHolder.Instance.TileStyles[8].MarkedCellImageSprite;
                            StateMark.color = TileStyleHolder.Instance.TileStyles[0].MarkedCellColor;
                        }
                    }
                    break;
                case "►":
                    if (number == 0)
                    {
                        number = -8;//►
                        ApplyStyle(number);

                        StateMark.sprite = null;
                        StateMark.color = transparent;
                    }
                    else
                    {
                        ApplyStyle(number);
                        if (number != -8)
                        {
                            TileImage.color = TileStyleHolder.Instance.TileStyles[9].MarkedCellColor;
                            StateMark.sprite = TileStyleHolder.Instance.TileStyles[9].MarkedCellImageSprite;
                            StateMark.color = TileStyleHolder.Instance.TileStyles[0].MarkedCellColor;
                        }
                    }
                    break;
                //---------------------途中で止まるチュートーリアルの場合-------------------
                case "Stop Point":
                    ApplyStyle(number);
                    break;
                // Becomes a stop point on its first assignment: 0 turns into -13, and the tag
                // switches to "Stop Point" so later writes go through the case above.
                case "end of stop":
                    if(number == 0)
                    {
                        number = -13;
                    }
                    ApplyStyle(number);
                    this.tag = "Stop Point";

                    break;
                //---------------------------------------------------------------------    　   
                default:
                    // Any other tag is replaced from the code. Code 0 only retags, because
                    // ApplyStyle has no style for 0, so the previous sprites and colours stay in
                    // place.
                    if (number == 0)
            		{
                        tag = TagTile(number);
					}
					else if(number == -9)
					{
                        tag = TagTile(number);
                        ApplyStyle(number);
					}
                    else if(number == -13)
                    {
                        tag = TagTile(number);
                        ApplyStyle(number);
                    }
					else
					{
                        ApplyStyle(number);
                        tag = TagTile(number);
					}
					break;
            }
        }
    }

    /// <summary>
    /// Expects child objects named MarkedCell and MarkedCell/StateMark; if either is absent, Find
    /// returns null and the GetComponent call throws.
    /// </summary>
    void Awake() 
    {
        Anim = GetComponent<Animator>();

        TileImage = GetComponent<Image>();
        MarkedCellImage = transform.Find("MarkedCell").GetComponent<Image>();
        StateMark = transform.Find("MarkedCell/StateMark").GetComponent<Image>();
    }

    /// <summary>
    /// Hides the tile image, marked-cell image and marker when the tile first becomes active.
    /// </summary>
    void Start()
    {
        StateMark.enabled = false;
        MarkedCellImage.enabled = false;
        TileImage.enabled = false;
    }


    /// <summary>
    /// Copies both sprites and both colours from one TileStyles entry; the index must lie inside
    /// the array.
    /// </summary>
    void ApplyStyleFromHolder(int index)
    {
        TileImage.sprite = TileStyleHolder.Instance.TileStyles[index].TileImageSprite;
        TileImage.color = TileStyleHolder.Instance.TileStyles[index].TileColor;

        MarkedCellImage.sprite = TileStyleHolder.Instance.TileStyles[index].MarkedCellImageSprite;
        MarkedCellImage.color = TileStyleHolder.Instance.TileStyles[index].MarkedCellColor;
    }

    /// <summary>
    /// Sets the tag for a code and also returns it; codes without a case give null. The default
    /// branch of Number assigns the result to tag again, so the tag is written twice.
    /// </summary>
    private string TagTile(int num)
	{
		switch(num)
		{
			case 0:
                this.tag = "0";
                return this.tag;
            case 1:
                this.tag = "1";
                return this.tag;
            case 2:
                this.tag = "2";
                return this.tag;
            case -1:
                this.tag = "∧";
                return this.tag;
            case -2:
                this.tag = "∨";
                return this.tag;
            case -3:
                this.tag = "＜";
                return this.tag;
            case -4:
                this.tag = "＞";
                return this.tag;
            case -5:
                this.tag = "▲";
                return this.tag;
            case -6:
                this.tag = "▼";
                return this.tag;
            case -7:
                this.tag = "◄";
                return this.tag;
            case -8:
                this.tag = "►";
                return this.tag;
            case -9:
                this.tag = "Static Tile";
                return this.tag;
			case -10:
                this.tag = "Wall";
                return this.tag;
			case -11:
                this.tag = "‖";
                return this.tag;
			case -12:
                this.tag = "＝";
                return this.tag;
            case -13:
                this.tag = "Stop Point";
                return this.tag;
            default:
                this.tag = null;
                return this.tag;
        }
	}

    /// <summary>
    /// Maps codes to style indexes: 1 and 2 go to 0 and 1, and each negative code n from -1 to -13
    /// goes to 1 - n (so -5 goes to 6). Code 0 and every other value leave the current style
    /// untouched.
    /// </summary>
    void ApplyStyle(int num)
    {
        switch(num)
        {
            case 1:
                ApplyStyleFromHolder(0);
                break;
			case 2:
				ApplyStyleFromHolder(1);
            	break;
			case -1:
            	ApplyStyleFromHolder(2);
            	break;
            case -2:
            	ApplyStyleFromHolder(3);
            	break;
            case -3:
            	ApplyStyleFromHolder(4);
            	break;
            case -4:
            	ApplyStyleFromHolder(5);
            	break;
            case -5:
            	ApplyStyleFromHolder(6);
            	break;
            case -6:
            	ApplyStyleFromHolder(7);
            	break;
            case -7:
            	ApplyStyleFromHolder(8);
            	break;
            case -8:
            	ApplyStyleFromHolder(9);
            	break;
            case -9:
            	ApplyStyleFromHolder(10);
            	break;
			case -10:
				ApplyStyleFromHolder(11);
                // Walls get a chequer colour by cell parity: row 2, column 3 gives 5 % 2 = 1, so
                // ColorSelector.colorArray[1].
                TileImage.color = ColorSelector.colorArray[(indCol + indRow) % 2];
					break;
			case -11:
				ApplyStyleFromHolder(12);
            	break;
			case -12:
				ApplyStyleFromHolder(13);
            	break;
            case -13:
                ApplyStyleFromHolder(14);
                break;
            default:
                break;
        }
    }
}
