using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Panel_Start : MonoBehaviour
{
    public Button btn_start;
    public Button btn_quit;
    public Button btn_help;
    public GameObject panel_Game;

    public Transform tip;
    static UnityEngine.Events.UnityAction u;
    private void Awake()
    {
        // The game panel is activated before Init, which starts the countdown tweens on its
        // children.
        btn_start.onClick.AddListener(() =>
        {
            panel_Game.SetActive(true);
            gameObject.SetActive(false);
            panel_Game.GetComponent<GameControll>().Init();
        });
        btn_quit.onClick.AddListener(() =>
        {
            Application.Quit();
        });
        btn_help.onClick.AddListener(() =>
        {
            // isOver blocks re-entry. The tip grows for 0.5 s, stays 1.5 s and shrinks 0.5 s, and
            // only then takes another tap.
            if (isOver)
            {
                isOver = false;
                tip.DOScale(Vector3.one, .5f).OnComplete(() =>
                {
                    StartCoroutine(DelayShow());
                });
            }
        });
    }
    private void OnEnable()
    {
        // A help tip cut short when btn_start hid this panel is put away once the panel shows again.
        if (!isOver) StartCoroutine(DelayShow());
    }
    /// <summary>
    /// Separate from GameControll.isOver; here it means the help tip is idle.
    /// </summary>
    bool isOver = true;

    IEnumerator DelayShow()
    {
        yield return new WaitForSeconds(1.5f);
        tip.DOScale(Vector3.zero, .5f).OnComplete(() =>{
            isOver = true;
        });
    }

    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {

    }
}
