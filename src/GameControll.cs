/*
 * Runs whack-a-mole levels on nine mole buttons. Init or InitNextLevelGame resets the moles and
 * the difficulty values, then starts a three-step countdown whose last tween sets isStart. While
 * isStart holds, Update raises four moles on a repeating timer, advances the clock and progress
 * bar, and from level 2 starts a chain of hole swaps. Clicks are resolved by a physics raycast
 * against colliders tagged "mouse". When time runs out, ShowEndTip either shows the success tip or
 * takes a screenshot and slides in the next-level panel. The flag, curUseTime and moveCount fields
 * carry state across these steps.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameControll : MonoBehaviour
{
    /// <summary>
    /// Set true only in ShowEndTip, when a level ends below its target score.
    /// </summary>
    [HideInInspector]
    public bool isOver;
    /// <summary>
    /// Set by the last countdown tween and cleared when the level's time runs out. Update only
    /// counts time and spawns moles while this is true.
    /// </summary>
    public bool isStart;
    /// <summary>
    /// 玩家的总分数
    /// </summary>
    public int totalScore = 0;

    public List<Button> buttonList;
    public List<RectTransform> mouseParentList;
    public Transform buttonParent;
    public Text txtShowScore;
    public Text txtTargetScore;
    public Text txtLevel;
    public Transform nextLevelTip;
    public Slider progess;
    public Transform btnParentList;
    public RectTransform chuizi;
    public Canvas canvas;
    public DOTweenAnimation doAnim;
    public Image imgTimeCount;
    public Sprite[] timeNumberList;
    public TakePhoto takePhoto;
    public AudioClip clip;
    public AudioClip acp_takephoto;
    public AudioSource audioSource;
    public Text timeRemain;
    public Text timeAll;
    public RectTransform particle;
    public RectTransform succeccTip;
    public AudioClip acd_time;


    private int id = 0;
    // 关卡
    public int level = 1;
    // 目标分数
    public int targetScore = 35;
    // 控制地鼠冒头的时间
    [SerializeField]
    private float showTime = 2f;
    /// <summary>
    /// Falls by 0.05 per level in InitNextLevelGame and is held at a floor of 0.5.
    /// </summary>
    [SerializeField]
    private float showTimeFreq = 2f;
    // 本局的时间
    [SerializeField]
    private float totalTime = 30f;
    /// <summary>
    /// Seconds used in the current level, summed from Time.deltaTime in Update and compared with
    /// totalTime.
    /// </summary>
    [SerializeField]
    private float curUseTime;

    /*---界面提示-------*/
    // 下一关提示界面
    Panel_NextLevelTip panel_NextLevelTip;
    // 分数图片
    public static Sprite[] imgList;
    /*---------------*/

    /*---运动相关--------*/
    private int width = 110;
    /// <summary>
    /// False while a hole swap tween is running, and set true again when it completes.
    /// </summary>
    private bool isMoveOver = true;
    private int moveCount = 15;
    /// <summary>
    /// Reused as the out parameter of ScreenPointToLocalPointInRectangle, giving the click point in
    /// canvas-local coordinates.
    /// </summary>
    Vector2 pos;
    /*-------------------*/
    /// <summary>
    /// 初始化游戏状态
    /// </summary>
    public void Init()
    {
        // 1 初始化老鼠的状态,位置
        foreach (var item in buttonList)
        {
            item.GetComponent<Mouse>().ResetMouse();
        }
        curUseTime = 0;
        // The countdown takes about three seconds, so the values below are all set before isStart
        // turns true.
        ShowTimeTip();
        // 2 重置参数的值, level
        level = 1;

        // These values override the field initializers, so every new game starts at 3 s show time,
        // a target of 100 and 30 s.
        showTime = 3f;
        showTimeFreq = 2f;

        targetScore = 100;
        totalTime = 30f;
        moveCount = 15;
        totalScore = 0;
        txtTargetScore.text = targetScore.ToString();
        timeAll.text = totalTime.ToString() + "s";
        txtShowScore.text = "0";
        txtLevel.text = level.ToString();
    }
    /// <summary>
    /// 显示时间提示
    /// </summary>
    void ShowTimeTip()
    {
        audioSource.PlayOneShot(acd_time, 1);
        imgTimeCount.gameObject.SetActive(true);
        // timeNumberList needs at least three sprites. Indexes 2, 1 and 0 are shown in turn, each
        // while the image shrinks to zero over one second.
        imgTimeCount.sprite = timeNumberList[2];
        imgTimeCount.rectTransform.DOScale(Vector3.zero, 1).OnComplete(() =>
        {
            audioSource.PlayOneShot(acd_time, 1);
            // Rewinding puts the scale back to its value before the tween, so the next sprite
            // shrinks from full size again.
            imgTimeCount.rectTransform.DORewind();
            imgTimeCount.sprite = timeNumberList[1];
            imgTimeCount.rectTransform.DOScale(Vector3.zero, 1).OnComplete(() =>
                 {
                     audioSource.PlayOneShot(acd_time, 1);
                     imgTimeCount.rectTransform.DORewind();
                     imgTimeCount.sprite = timeNumberList[0];
                     imgTimeCount.rectTransform.DOScale(Vector3.zero, 1).OnComplete(() =>
                     {
                         imgTimeCount.rectTransform.DORewind();
                         imgTimeCount.gameObject.SetActive(false);
                         // Update sees this on its next frame, starts spawning moles and begins
                         // counting time.
                         isStart = true;
                     });
                 });
        });
        // 1 慢慢缩小动画
        // 2 显示对应的图片
    }

    /// <summary>
    /// 当游戏结束,初始化下一关
    /// </summary>
    public void InitNextLevelGame()
    {
        // 1 把老鼠放到初始位置, 鼠标状态也要初始化
        foreach (var item in buttonList)
        {
            item.GetComponent<Mouse>().ResetMouse();
        }
        // The check runs before level is raised, so clearing level 5 or any later level adds 10
        // swaps to the budget.
        if (level >= 5)
        {
            moveCount += 10;
        }
        txtShowScore.text = "0";
        curUseTime = 0;
        // Update overwrites this with curUseTime / totalTime once the countdown ends.
        progess.value = 1;
        // 2 建议冒头时间
        level++;
        // Compounds each level. For example, Init's 3 s gives 2.94 s at level 2 and 2.8812 s at
        // level 3.
        showTime *= 0.98f;
        if (showTimeFreq > .5f)
        {
            showTimeFreq -= .05f;
        }
        else showTimeFreq = .5f;
        // 增加难度,提升分数
        targetScore += 20;
        // Starting from Init, level 2 needs 120 points in 35 s and level 3 needs 140 points in 40
        // s.
        totalTime += 5;
        timeAll.text = totalTime.ToString() + "s";
        totalScore = 0;
        txtTargetScore.text = targetScore.ToString();

        txtLevel.text = level.ToString();
        ShowTimeTip();
    }

    private void OnEnable()
    {
        // Loaded into a static array that Mouse.Start copies, so it has to be filled before the
        // moles start.
        imgList = Resources.LoadAll<Sprite>("socreSpr");
    }


    // Use this for initialization
    void Start()
    {
        // These lists replace any set in the inspector. Each child of btnParentList is a hole, and
        // the mole Button sits two levels below it. Child order fixes the indexes 0 to 8 that
        // ShowMouseTween and WaitPlay choose from.
        mouseParentList = new List<RectTransform>(9);
        panel_NextLevelTip = nextLevelTip.GetComponent<Panel_NextLevelTip>();
        buttonList = new List<Button>(9);
        for (int i = 0; i < btnParentList.childCount; i++)
        {
            mouseParentList.Add(btnParentList.GetChild(i) as RectTransform);
            buttonList.Add(btnParentList.GetChild(i).GetChild(0).GetChild(0).GetComponent<Button>());
        }
    }

    /// <summary>
    /// 当前的级数,录入,目标分数,剩余时间
    /// </summary>
    public void ShowNextLevelTipIn()
    {

        // Slides the panel to local X 0 in 0.3 s. The true argument snaps positions to whole
        // pixels.
        nextLevelTip.DOLocalMoveX(0, 0.3f, true);
    }

    /// <summary>
    /// 往回收
    /// </summary>
    public void ShowNextLevelTipOut()
    {

        // Moves the panel back off screen to local X -1500.
        nextLevelTip.DOLocalMoveX(-1500, 0.3f, true);
    }

    #region 冒头与登入

    /// <summary>
    /// Raises a mole by width (110) over 0.3 s. Moles that are already up, or still moving, are
    /// left alone.
    /// </summary>
    private void MoveUp(Mouse mouse)
    {
        if (mouse.state == State.MIDDLE)
        {
            if (mouse.canMove)
            {
                // canMove blocks a second tween on the same mole until this one ends. The collider
                // is enabled only once the mole is fully up and the level still runs, so only an UP
                // mole can be hit.
                mouse.canMove = false;


                mouse.transform.DOLocalMoveY(mouse.transform.localPosition.y + width, 0.3f).OnComplete(() =>
                {
                    // 改变状态
                    mouse.state = State.UP;
                    // 改变点击状态
                    mouse.canMove = true;
                    // If the level ended while the mole was rising, isStart is false and the mole
                    // stays unhittable.
                    mouse.GetComponent<BoxCollider>().enabled = isStart;
                });
            }
        }
    }
    /// <summary>
    /// Waits 0.3 s, then lowers the mole by width. When it lands, it is back in MIDDLE and its
    /// collider is off.
    /// </summary>
    private void MoveDown(Mouse mouse)
    {
        if (mouse.state == State.UP)
        {
            if (mouse.canMove)
            {
                mouse.canMove = false;
                mouse.transform.DOLocalMoveY(mouse.transform.localPosition.y - width, 0.3f).SetDelay(.3f).OnComplete(() =>
                {
                    mouse.state = State.MIDDLE;
                    mouse.canMove = true;
                    mouse.gameObject.GetComponent<Button>().interactable = true;
                    mouse.GetComponent<BoxCollider>().enabled = false;
                });
            }
        }
    }
    /// <summary>
    /// 显示老鼠出现
    /// </summary>
    List<int> showList = new List<int>(3);
    /// <summary>
    /// Picks four distinct hole indexes from 0 to 8. Duplicates are redrawn, because i-- repeats
    /// that iteration, so buttonList must hold at least nine buttons.
    /// </summary>
    void ShowMouseTween()
    {
        showList.Clear();
        int num = -1;
        for (int i = 0; i < 4; i++)
        {
            num = Random.Range(0, 9);
            if (!showList.Contains(num))
            {
                showList.Add(num);
            }
            else i--;
        }
        for (int i = 0; i < showList.Count; i++)
        {
            // Each chosen mole gets its own coroutine. A mole that is already up gets a new type,
            // but MoveUp leaves its position as it is.
            StartCoroutine(ShowMouse(buttonList[showList[i]].GetComponent<Mouse>()));
        }
    }

    /// <summary>
    /// 显示老鼠慢慢放回位置
    /// </summary>
    /// <param name="mouse"></param>
    /// <returns></returns>
    IEnumerator ShowMouse(Mouse mouse)
    {
        // The type and score are rolled before the rise. The mole is lowered showTime seconds
        // later, unless it is still moving then.
        mouse.InitMouse();
        MoveUp(mouse);
        yield return new WaitForSeconds(showTime);
        MoveDown(mouse);
    }

    #endregion

    /// <summary>
    /// Makes the repeating spawn and the swap chain start once per level. It is set back to true
    /// when the level ends.
    /// </summary>
    bool flag = true;
    // Update is called once per frame
    void Update()
    {
        if (isStart)
        {
            if (flag)
            {

                flag = false;
                // Calls ShowMouseTween right away, then every showTime seconds, using the showTime
                // in force when the level starts.
                InvokeRepeating("ShowMouseTween", 0, showTime);
                // Holes only start swapping from level 2 onward.
                if (level > 1)
                {
                    WaitPlay();
                }
            }
            curUseTime += Time.deltaTime;
            // 时间显示
            timeRemain.text = (totalTime - curUseTime).ToString("F2") + "s";

            progess.value = curUseTime / totalTime;
            // Ending the level stops spawning, disables every mole collider so no more hits count,
            // and decides the result.
            if (curUseTime >= totalTime)
            {
                // 游戏结束状态
                isStart = false;
                flag = true;
                CancelInvoke("ShowMouseTween");
                // 提示成功了还是失败
                foreach (var item in buttonList)
                {
                    item.gameObject.GetComponent<BoxCollider>().enabled = false;
                }
                StartCoroutine(ShowEndTip());
                // 游戏结束了
            }
        }


        // 射线检测需要碰撞的物体,所有的老鼠必须加一个碰撞体
        if (Input.GetMouseButtonDown(0))
        {
            // 1 射线检测碰撞
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Physics.Raycast only hits 3D colliders. A mole's BoxCollider is enabled only while
            // it is fully up.
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.gameObject.tag.Equals("mouse"))
                {
                    // 把所有得Mouse不显示,从新显示4个
                    ShowMouseTween();

                    // Disabled immediately so a second tap before MoveDown finishes cannot score
                    // the same mole again.
                    hit.collider.enabled = false;
                    GameObject go = hit.collider.gameObject;
                    if (go.GetComponent<Mouse>() != null)
                    {
                        // 计算分数
                        totalScore += go.GetComponent<Mouse>().Score;
                        // 在这更新UI的总数
                    }
                    txtShowScore.text = totalScore.ToString();
                    // 一点击到就变回去
                    MoveDown(go.GetComponent<Mouse>());
                    // 打击音效
                    audioSource.PlayOneShot(clip, .5f);
                    // 2 显示分数
                    go.GetComponent<Mouse>().ShowSocre.gameObject.SetActive(true);
                    // 3 打击特效
                    chuizi.gameObject.SetActive(true);
                    chuizi.GetComponent<AnimImage>().Play();

                    // Converts the click into the canvas's local space through canvas.worldCamera,
                    // so the hammer and the particle effect appear under the pointer.
                    if (RectTransformUtility.ScreenPointToLocalPointInRectangle((canvas.transform as RectTransform), Input.mousePosition, canvas.worldCamera, out pos))
                    {
                        chuizi.anchoredPosition = pos;
                        particle.anchoredPosition = pos;
                        particle.gameObject.SetActive(true);
                        particle.GetComponent<AnimImage>().Play();
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // The hammer image is hidden 0.1 s after the button is released.
            StartCoroutine(DelayShow());

        }

    }

    /// <summary>
    /// 通关或者退出
    /// </summary>
    IEnumerator ShowEndTip()
    {
        // On a pass, it waits one frame and scales the success tip to full size. On a fail, it
        // plays the shutter sound, saves a screenshot, waits 0.1 s, replays doAnim and slides in
        // the next-level panel.
        if (totalScore >= targetScore)
        {
            yield return 0;
            succeccTip.DOScale(Vector3.one, .3f);
        }
        else
        {
            // 游戏结束了
            audioSource.PlayOneShot(acp_takephoto, 1);
            takePhoto.OnSaveScreenshotPress();
            yield return new WaitForSeconds(.1f);
            doAnim.DORewind();
            doAnim.DOPlay();
            isOver = true;
            ShowNextLevelTipIn();
        }
    }

    IEnumerator DelayShow()
    {
        yield return new WaitForSeconds(.1f);
        chuizi.gameObject.SetActive(false);
    }


    #region 位置交换
    /// <summary>
    /// Draws two different hole indexes from 0 to 8, redrawing the second until it differs, and
    /// swaps those holes over 0.6 s.
    /// </summary>
    void WaitPlay()
    {
        int num = Random.Range(0, 9);
        int num1 = Random.Range(0, 9);
        while (num == num1)
        {
            num1 = Random.Range(0, 9);
        }
        ChangePosition(mouseParentList[num], mouseParentList[num1], .6f);
    }
    /// <summary>
    /// Each hole tweens linearly to the other's local position. Only m1's tween snaps to whole
    /// pixels and drives the completion logic.
    /// </summary>
    private void ChangePosition(RectTransform m1, RectTransform m2, float time)
    {
        isMoveOver = false;
        Vector2 m1Po = m1.localPosition;
        Vector2 m2Po = m2.localPosition;
        print(m1.localPosition);
        print(m1.position);
        print(m1Po + "====" + m2Po);
        m2.DOLocalMove(m1Po, time).SetEase(Ease.Linear);
        m1.DOLocalMove(m2Po, time, true).SetEase(Ease.Linear).OnComplete(() =>
        {
            isMoveOver = true;
            // This swap budget is shared across the levels of a game. It falls by one per finished
            // swap, InitNextLevelGame adds to it and Init sets it back to 15.
            moveCount--;
            Debug.Log("movercoun:" + moveCount);
            // The chain continues, 1.5 s after each finished swap, while the budget lasts and the
            // level is still running.
            if (moveCount > 0 && isStart)
            {
                StartCoroutine(DelayPlay());
            }
            // 调用下一次播放
            print("is over");
        });
    }
    IEnumerator DelayPlay()
    {
        yield return new WaitForSeconds(1.5f);
        WaitPlay();
    }

    #endregion
}
