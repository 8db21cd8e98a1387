// Stand-in for ShareSDK (cn.sharesdk.unity3d), a share service that can't be had here, with its MiniJSON:
// the share menu answers through shareHandler at once, Success with the content when its image file exists,
// else Fail with an error code and message.
using System.Collections;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum ResponseState { Success, Fail, Cancel }

    public enum PlatformType { Any }

    public delegate void ResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result);

    public class ShareSDK : MonoBehaviour
    {
        public ResultHandler authHandler;
        public ResultHandler shareHandler;
        public ResultHandler showUserHandler;
        public ResultHandler getFriendsHandler;
        public ResultHandler followFriendHandler;

        public void ShowShareMenu(int reqID, PlatformType[] platforms, Hashtable content, int x, int y)
        {
            if (File.Exists(content["image"] as string))
                shareHandler(reqID, ResponseState.Success, PlatformType.Any, content);
            else
                shareHandler(reqID, ResponseState.Fail, PlatformType.Any, new Hashtable { ["error_code"] = 404, ["error_msg"] = "no image file at '" + content["image"] + "'" });
        }
    }

    public static class MiniJSON
    {
        public static string jsonEncode(object json) =>
            JsonSerializer.Serialize(json, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
    }
}
