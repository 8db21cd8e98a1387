/*
 * Holds one mole's score tier, its UP or MIDDLE state, and a canMove lock that GameControll's
 * tweens use. InitMouse rolls a random tier and ResetMouse returns the mole to its start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Mouse : MonoBehaviour
{
    /// <summary>
    /// 状态
    /// </summary>
    public State state;
    /// <summary>
    /// 类型
    /// </summary>
    public MouseType type;
    /// <summary>
    /// 分数
    /// </summary>
    public int Score;
    // 图片
    public Image img;
    // 初试位置
    private Vector3 startpos;

    // 分数图片
    public Image ShowSocre;
    // 获取得图片
    public Sprite[] imgList;
    // 可以移动
    public bool canMove = true;
    // Use this for initialization
    void Start()
    {

        img = GetComponent<Image>();
        // ResetMouse returns the mole to this position, which is recorded once when the mole
        // starts.
        startpos = transform.localPosition;
        // Score stays 1 until the first InitMouse.
        Score = 1;
        state = State.MIDDLE;
        ShowSocre = transform.GetChild(0).GetComponent<Image>();
        // Copies GameControll's static sprite array. It needs at least three entries for the three
        // tiers.
        imgList = GameControll.imgList;
    }

    /// <summary>
    /// 随机状态
    /// </summary>
    public void InitMouse()
    {
        ShowSocre.gameObject.SetActive(false);
        // The upper bound is exclusive, so num is 1 to 59. 1 to 30 gives tier L (2 points), 31 to
        // 50 gives M (3 points) and 51 to 59 gives H (4 points).
        int num = Random.Range(1, 60);
        if (num <=30)
        {
            // 低星
            img.color = Color.white;
            type = MouseType.L;
            Score = 2;
            ShowSocre.sprite = imgList[0];
        }
        else if (num <=50)
        {
            // 中等
            img.color = Color.green;
            type = MouseType.M;
            Score = 3;
            ShowSocre.sprite = imgList[1];
        }
        else
        {
            // 高级
            img.color = Color.yellow;
            type = MouseType.H;
            Score = 4;
            ShowSocre.sprite = imgList[2];


        }
    }
    /// <summary>
    /// 重置老鼠为初始化状态
    /// </summary>
    public void ResetMouse()
    {
        transform.localPosition = startpos;
        // Clears the lock and the state so the next MoveUp can raise this mole.
        canMove = true;
        state = State.MIDDLE;
    }
}
