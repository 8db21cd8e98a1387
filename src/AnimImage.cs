/*
 * Plays a sprite-frame animation on this object's UI Image, showing the next sprite each time more
 * than 1/fps seconds have built up. Start calls Play, caches the sprite count and the Image, and
 * can sort the sprites by name; Play, Pause and Stop share the frame index and timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class AnimImage : MonoBehaviour {
    //动画帧图
    public Sprite[] sprites;
    //当前动画帧
    public int frame;
    //动画播放的速度,每秒帧数.
    public int fps;
    //是否播放
    public bool isPlay;
    //是否自动排序
    public bool sort;
    //动画帧数量
    private int length;
    //Image组件
    private Image img;
    //计时器
    private float time;
    //是否循环
    public bool isLoop;
    /// <summary>
    /// If fps is zero, 1.0f / fps is infinity, so the timer never passes it and no frame ever
    /// changes.
    /// </summary>
    void Start() {
        Play();
        length = sprites.Length;
        
        img = GetComponent<Image>();
        if (sort)
        {
            //按名字自动排序.
            Sort();
        }
    }
    /// <summary>
    /// 自动排序,冒泡..
    /// </summary>
    void Sort()
    {
        Sprite sp;
        // Each pass swaps later sprites forward, leaving the smallest remaining name at index a;
        // for example names "b","a" become "a","b".
        for (int a = 0; a < length - 1; a++)
        {
            for (int b = a + 1; b < length; b++)
            {
                if (sprites[a].name.CompareTo(sprites[b].name) > 0)
                {
                    sp = sprites[a];
                    sprites[a] = sprites[b];
                    sprites[b] = sp;
                }
            }
        }
    }
    // Update is called once per frame
    void Update() {
        if (isPlay)
        {
            time += Time.deltaTime;
            //是否到达换帧时间,按照1/fps==总时间/需要换帧的数量区分的.
            if (time > 1.0f / fps)
            {
                // Right after Play, frame is -1, so this first step shows sprite 0.
                ++frame;
                time = 0;
                //是否到达上限
                if (frame >= length)
                {
                    //是否需要循环
                    if (!isLoop)
                    {
                        // Stop sets frame to 0 but leaves the Image showing the last sprite.
                        Stop();
                        return;
                    }
                    else
                    {
                        //重置为第一帧
                        frame = 0;
                    }
                   
                }
                img.sprite = sprites[frame];
                //恢复默认尺寸
                img.SetNativeSize();
            }
        }
    }

    //播放动画
    public void Play()
    {
        Stop();
        // Frame -1 with a full interval already counted, so the next Update shows the first sprite.
        frame = -1;
        time = 1.0f / fps;
        isPlay = true;
    }
    //暂停
    public void Pause()
    {
        isPlay = false;
    }
    
    //停止
    public void Stop()
    {
        this.Pause();
        time = 0;
        frame = 0;
    }
}
