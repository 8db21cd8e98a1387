/*
 * Drives the end-of-level panel. Its buttons restart from level 1, move on to the next level, or
 * return to the start panel, and another opens the ShareSDK share menu. Restarting and moving on
 * call GameControll's Init and InitNextLevelGame, which run the countdown again. Returning
 * deactivates the game object and shows panel_start. Five ShareSDK callbacks are registered in
 * Start, and each only prints the outcome.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using cn.sharesdk.unity3d;

public class Panel_NextLevelTip : MonoBehaviour
{
    public Button btn_InitLevel;
    public Button btn_nextLevel;
    public Button btn_Cancel;
    public Button btn_Cancel1;

    public GameControll gameControll;

    public GameObject panel_start;
    public Text txtResult;

    public Button ShareButton; // 分享
    public RectTransform successTip;

    public ShareSDK ssdk;
    void Start()
    {
        // The handlers are set before any share request is made, so results from ShowShareMenu
        // reach ShareResultHandler.
        ssdk.authHandler = AuthResultHandler;
        ssdk.shareHandler = ShareResultHandler;
        ssdk.showUserHandler = GetUserInfoResultHandler;
        ssdk.getFriendsHandler = GetFriendsResultHandler;
        ssdk.followFriendHandler = FollowFriendResultHandler;
    }

    private void OnEnable()
    {
        // Starts over at level 1 with a new countdown, then slides the panel off screen.
        btn_InitLevel.onClick.AddListener(() =>
        {
            gameControll.Init();
            gameControll.ShowNextLevelTipOut();
        });
        // Moves to the next level and shrinks the success tip. This panel is not slid out here.
        btn_nextLevel.onClick.AddListener(() =>
        {
            // 调用初始化下一关方法
            gameControll.InitNextLevelGame();
            successTip.DOScale(Vector3.zero, 0.3f);

        });
        // Returns to the start panel from the success tip and shrinks the tip so it is hidden next
        // time.
        btn_Cancel1.onClick.AddListener(() =>
        {
            panel_start.SetActive(true);
            gameControll.gameObject.SetActive(false);

            // 返回
            successTip.DOScale(Vector3.zero, 0.3f);
        });
        // Returns to the start panel from the failure panel and slides that panel back off screen.
        btn_Cancel.onClick.AddListener(() =>
        {
            // 返回到登入界面
            panel_start.SetActive(true);
            gameControll.gameObject.SetActive(false);

            gameControll.ShowNextLevelTipOut();
        });

        ShareButton.onClick.AddListener(() =>
        {
            // 分享按钮监听
            ShowShareMenu(ScreenshotManager.PhotoPath);
        });
    }

    #region 分享
    /**弹出分享菜单*/
    private void ShowShareMenu(string path)
    {
        // The share content is built as a Hashtable of string keys read by ShareSDK, and all
        // values are passed as is.
        Hashtable content = new Hashtable();
        content["content"] = "一起来玩打地鼠哦！！！";
        content["image"] = path;
        content["title"] = "超萌打地鼠";
        content["description"] = "一起来玩打地鼠哦！！！";
        content["url"] = "http://sharesdk.cn";
        content["type"] = "4";
        content["siteUrl"] = "http://sharesdk.cn";
        content["shareTheme"] = "classic"; //经典九宫格
        content["site"] = "ShareSDK";
        content["musicUrl"] = "http://mp3.mwap8.com/destdir/Music/2009/20090601/ZuiXuanMinZuFeng20090601119.mp3";
        ssdk.ShowShareMenu(0, null, content, 100, 100);
    }

    /// <summary>
    /// Each of the five handlers works the same way. On Fail, it reads error_code and error_msg
    /// from result. On Success, some of them also print result encoded as JSON.
    /// </summary>
    void AuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("authorize success !");
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! error code = " + result["error_code"] + "; error msg = " + result["error_msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }

    void GetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("get user info result :");
            // MiniJSON turns the result Hashtable into text for the log.
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! error code = " + result["error_code"] + "; error msg = " + result["error_msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }


    void ShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("share result :");
            // Printed only when the share request succeeds.
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! error code = " + result["error_code"] + "; error msg = " + result["error_msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }

    void GetFriendsResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("get friend list result :");
            // Prints the friend list result as JSON.
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! error code = " + result["error_code"] + "; error msg = " + result["error_msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }

    void FollowFriendResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            // Only a message is logged, and result is not read on success.
            print("Follow friend successfully !");
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! error code = " + result["error_code"] + "; error msg = " + result["error_msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    #endregion  
}
