/*
 * Wraps an IEnumerator so TaskManager can start it later and check when it is done. Run starts
 * RealRun on the TaskManager singleton, which steps the wrapped coroutine to its end and then sets
 * the finished flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * Pipeline:任务管理系统：每帧处理一部分协程
 * 
 * 协程的处理过程
 */
public class Task
{
    private bool bRun;
    private bool bFinsh;
    private IEnumerator ieTask;

    //创建一个任务对象
    public Task(IEnumerator c)
    {
        ieTask = c;
        bRun = false;
        bFinsh = false;
    }

    //开始执行
    public void Run()
    {
        bRun = true;
        UnitySingleton<TaskManager>.Instance.StartCoroutine(RealRun());
    }

    private IEnumerator RealRun()
    {
        while (ieTask != null && bRun && ieTask.MoveNext() == true)
        {
            yield return ieTask.Current;
        }
        bRun = false;
        bFinsh = true;
        yield break;
    }

    public bool isFinsh()
    {
        return bFinsh;
    }
}
