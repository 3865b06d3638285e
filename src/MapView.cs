/*
 * Builds and tears down the visible stage. Cell coordinates become world positions centred on the
 * origin. Blocks go under the Blocks object and other objects under its parent, and blocks placed
 * by the player are also tracked in a list together with a star marker. The grid is drawn as
 * LineRenderer lines under Grid, with a thicker red border, and can be shown, hidden or destroyed.
 * Initialize must run first because it looks up Blocks, Grid and AudioPlayer by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MapView : MonoBehaviour
{
    private AudioPlayer audioPlayer;
    /// <summary>
    /// Holds only player-placed blocks; DeleteBlock and the star toggles work from this list, not
    /// from the scene hierarchy.
    /// </summary>
    private List<BlockObjectData> placedList = new List<BlockObjectData>();
    [SerializeField]
    private PhysicsMaterial2D blockMaterial;
    private GameObject blockParent;
    private GameObject gridParent;
    private int width;
    private int height;
    /// <summary>
    /// Handed to each block before BlockBehaviour.Initialize runs.
    /// </summary>
    private float bottomOfStage;

    [SerializeField]
    private GameObject gridLine;
    [SerializeField]
    private GameObject starPref;

    public void Initialize(int width, int height, float bottom)
    {
        this.width = width;
        this.height = height;
        bottomOfStage = bottom;
        blockParent = GameObject.Find("Blocks");
        gridParent = GameObject.Find("Grid");
        audioPlayer = GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();
    }


    /// <summary>
    /// Updates only the stored size; existing grid lines are not rebuilt until CreateGrid runs
    /// again.
    /// </summary>
    public void SetMapSize(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    /// <summary>
    /// Non-block objects go beside Blocks rather than inside it, so the mode switches touch only
    /// blocks while DestroyStageBlocks still clears both kinds. The star is made a child of the
    /// block, so destroying the block removes its star too.
    /// </summary>
    public void CreateObject(GameObject prefab, Point point, bool isBlock, bool isPlayerBlock, bool initialElectricity)
    {
        Vector3 position = ConvertFromPoint(point);
        position.z = prefab.transform.position.z;
        GameObject created = Instantiate(prefab, position, Quaternion.identity);
        created.transform.parent = isBlock ? blockParent.transform : blockParent.transform.parent;

        if (isPlayerBlock)
        {
            GameObject star = Instantiate(starPref, position, Quaternion.identity);
            star.transform.parent = created.transform;
            placedList.Add(new BlockObjectData(created,point,star));
        }

        if (isBlock)
        {
            created.GetComponent<BlockBehaviour>().bottomOfStage = bottomOfStage;
            created.GetComponent<BlockBehaviour>().Initialize();
            if (initialElectricity)
            {
                created.GetComponent<BlockBehaviour>().TurnOnElectricity();
            }
        }
    }

    /// <summary>
    /// Finds the first tracked entry whose Point equals the given one, removes it from the list and
    /// destroys its GameObject. Untracked objects cannot be deleted through this method.
    /// </summary>
    public void DeleteBlock(Point point)
    {
        BlockObjectData data = null;
        foreach(var x in placedList)
        {
            if(point.Equals(x.pos))
            {
                data = x;
                break;
            }
        }

        placedList.Remove(data);
        Destroy(data.block);
    }

    public void DestroyStageBlocks()
    {
        // Destroy is deferred to the end of the frame, so childCount and the indices stay stable
        // while the loop runs.
        for (int i = 0; i < blockParent.transform.childCount; i++)
        {
            Transform child = blockParent.transform.GetChild(i);
            Destroy(child.gameObject);

        }
        for(int i = 0; i < blockParent.transform.parent.childCount; i++)
        {
            Transform child = blockParent.transform.parent.GetChild(i);
            // Blocks itself must survive because later CreateObject calls parent new blocks into
            // it.
            if (!child.Equals(blockParent.transform))
            {
                Destroy(child.gameObject);
            }
        }
        placedList = new List<BlockObjectData>();
    }

    /// <summary>
    /// Draws width+1 vertical and height+1 horizontal lines on cell boundaries; the outermost lines
    /// are thicker, red, and sorted one above the green lines. Example: width 4 gives width/2 = 2
    /// by integer division, so vertical lines run from x = -2.5 to 1.5 around cells -2 to 1; width
    /// 5 gives lines from -2.5 to 2.5.
    /// </summary>
    public void CreateGrid()
    {
        float lineWidth = 5f / 128f;
        Color gridColor = new Color(0f,0.75f,0f,1f);
        float borderWidth = 10f / 128f;
        Color borderColor = new Color(0.8f,0f,0f,1f);
        for (int i = 0; i <= width; i++)
        {
            if (i == 0 || i == width)
            {
                LineRenderer line = MakeGridLine(true, new Vector3(i - width / 2 - 0.5f, -height / 2 - 0.5f, 0), borderColor, borderWidth);
                line.sortingOrder +=1;
            }
            else
            {
                MakeGridLine(true, new Vector3(i - width / 2 - 0.5f, -height / 2 - 0.5f, 0), gridColor, lineWidth);
            }
        }
        for (int i = 0; i <= height; i++)
        {
            if (i == 0 || i == height)
            {
                LineRenderer line = MakeGridLine(false, new Vector3(-width / 2 - 0.5f, i - height / 2 - 0.5f, 0), borderColor, borderWidth);
                line.sortingOrder += 1;
            }
            else
            {
                MakeGridLine(false, new Vector3(-width / 2 - 0.5f, i - height / 2 - 0.5f, 0), gridColor, lineWidth);
            }
        }
    }

    public void DestroyGrid()
    {
        for (int i = 0; i < gridParent.transform.childCount; i++)
        {
            Destroy(gridParent.transform.GetChild(i).gameObject);
        }
    }

    public void ShowGrid()
    {
        gridParent.SetActive(true);
    }

    public void HideGrid()
    {
        gridParent.SetActive(false);
    }

    /// <summary>
    /// Sizes the backdrop to one world unit per cell at depth 90, then shifts it half a cell on
    /// each even dimension so it lines up with the grid, which is centred at -0.5 in that case.
    /// </summary>
    public void AdjustBackGroundImageInEditing()
    {
        gridParent.GetComponent<RectTransform>().sizeDelta =new Vector2(width,height);
        gridParent.GetComponent<RectTransform>().position = new Vector3(0,0 ,90);
        if (width % 2 == 0)
        {
            gridParent.GetComponent<RectTransform>().position -= new Vector3(0.5f, 0, 0);
        }
        if (height % 2 == 0)
        {
            gridParent.GetComponent<RectTransform>().position -= new Vector3(0f, 0.5f, 0);
        }
    }

    public void SwitchToEditMode_Block()
    {
        for(int i = 0;i< blockParent.transform.childCount; i++)
        {
            BlockBehaviour block = blockParent.transform.GetChild(i).GetComponent<BlockBehaviour>();
            block.SwitchToEditMode();
        }
    }

    public void SwitchToPlayMode_Block()
    {
        for (int i = 0; i < blockParent.transform.childCount; i++)
        {
            BlockBehaviour block = blockParent.transform.GetChild(i).GetComponent<BlockBehaviour>();
            block.SwitchToPlayMode();
        }
    }

    public void ShotPuttingSE()
    {
        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Putting);
    }

    public void ShotDeleteSE()
    {
        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Delete);
    }

    public void HideStar()
    {
        foreach(var data in placedList)
        {
            data.HideStar();
        }
    }

    public void ShowStar()
    {
        foreach (var data in placedList)
        {
            data.ShowStar();
        }
    }

    LineRenderer MakeGridLine(bool vertical,Vector3 startPosition,Color color,float lineWidth)
    {
        var newLine = Instantiate(gridLine).GetComponent<LineRenderer>();
        // Parenting under Grid lets ShowGrid, HideGrid and DestroyGrid act on every line at once.
        newLine.transform.SetParent(gridParent.transform);
        if(vertical)
        {
            newLine.SetPosition(0, startPosition);
            newLine.SetPosition(1, startPosition + new Vector3(0, height, 0));
        }
        else
        {
            newLine.SetPosition(0, startPosition);
            newLine.SetPosition(1, startPosition + new Vector3(width,0,0));
        }
        newLine.startWidth = lineWidth;
        newLine.endWidth = lineWidth;
        newLine.startColor = color;
        newLine.endColor = color;

        return newLine;
    }

    /// <summary>
    /// Integer division keeps cells on whole-number positions. Example: with width 4 and height 3,
    /// point (0,0) maps to (-2,-1,0).
    /// </summary>
    Vector3 ConvertFromPoint(Point point)
    {
        return new Vector3(point.x - width / 2, point.y - height / 2, 0);
    }

    /// <summary>
    /// Ties a player-placed block to its cell, so it can be found by Point, and to its star marker.
    /// </summary>
    class BlockObjectData
    {
        public GameObject block;
        public Point pos;
        public GameObject star;

        public BlockObjectData(GameObject block, Point pos , GameObject star)
        {
            this.block = block;
            this.pos = pos;
            this.star = star;
        }

        public void ShowStar()
        {
            star.SetActive(true);
        }

        public void HideStar()
        {
            star.SetActive(false);
        }
    }
}
