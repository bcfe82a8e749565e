/*
 * Queues coroutine tasks and starts them in order from a singleton that stays across scene loads.
 * PushTask wraps each coroutine in a Task and adds it to the wait list. Each Update starts at most
 * one waiting task while fewer than uMaxTaskCount are running, and FixedUpdate drops finished
 * tasks from the running list. Init has to run before the first Update or PushTask, since it
 * creates both lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * 借助Unity3D 单例模式类的特性：在unity编辑器加载时候即开始加载自身，（场景切换或者游戏重启依然可以继续存在）
 * 添加和维护每帧的任务信息
 */
public class TaskManager : UnitySingleton<TaskManager>, IManager
{
    //等待执行的任务信息
    private List<Task> m_TaskList;
    private List<Task> m_WaitList;
    private uint uMaxTaskCount;

    private void Update()
    {
        //从等待执行的任务列表中拿出一部分到执行任务列表中去执行
        if (m_TaskList.Count < uMaxTaskCount && m_WaitList.Count > 0)
        {
            m_WaitList[0].Run();
            m_TaskList.Add(m_WaitList[0]);
            m_WaitList.Remove(m_WaitList[0]);
        }
    }

    private void FixedUpdate()
    {
        if (m_TaskList.Count <= 0)
        {
            return;
        }
        //把已经完成的任务从执行任务列表中去除
        List<Task> DelTasks = new List<Task>();
        for (int i = 0; i < m_TaskList.Count; i++)
        {
            if (m_TaskList[i].isFinsh())
            {
                DelTasks.Add(m_TaskList[i]);
            }
        }

        for (int i = 0; i < DelTasks.Count; i++)
        {
            m_TaskList.Remove(DelTasks[i]);
        }
    }

    //通过协程创建一个任务，并生成一个任务对象加入管理器
    public void PushTask(IEnumerator cout)
    {
        if (cout == null)
        {
            Debug.LogError("push a null Task");
            return;
        }

        Task newTask = new Task(cout);
        m_WaitList.Add(newTask);
    }

    public bool Init()
    {
        DontDestroyOnLoad(this);
        m_TaskList = new List<Task>();
        m_WaitList = new List<Task>();
        uMaxTaskCount = 100; //单帧最大流程数
        return true;
    }
}
