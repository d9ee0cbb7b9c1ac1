/*
 * Greedy best-first path search over BattleCubes. It always expands the reachable cube with the
 * smallest Manhattan distance (h) to the destination, so the path found is not guaranteed
 * shortest. Neighbors come from BattleCube.adjecent, which only links cubes with the same mark
 * index. Before searching, parent and h are reset on every cube owned by start's owner's group, so
 * start.m_seizedCh must be set. The result is a stack with start on top, or null when nothing
 * remains reachable.
 */
using System;
using System.Collections.Generic;
using Battle;
using JALVAVEL;
using UnityEngine;
using UnityEngine.UI;

public class GreedBestFirstSearch
{
    public BattleCube destination;
    public List<BattleCube> reachable = new List<BattleCube>();
    public List<BattleCube> explored = new List<BattleCube>();
    /// <summary>
    /// A single stack is reused: each FindPath clears it, so a returned path changes on the next
    /// call.
    /// </summary>
    private Stack<BattleCube> path = new Stack<BattleCube>();

    public Stack<BattleCube> FindPath(BattleCube start, BattleCube destination)
    {
        this.destination = destination;
        this.reachable.Clear();

        //起点加入reachable
        this.reachable.Add(start);

        //清空探索的点，凡是节点要经历进列表reach-出列表reach-进列表explored 三个步骤
        this.explored.Clear();

        var cubesManager = CubesManager.Instance();
        var cubes = start.m_seizedCh.SeizedCubes();

        for (int i = 0; i < cubes.Count; i++)
        {
            cubes[i].Clear();
        }

        // If start is the destination the loop never runs and the path is built at once. Each step
        // moves a cube from reachable to explored and adds its new neighbors.
        for (var current = this.reachable[0]; current != destination; current = this.FindLowestH())
        {
            //将头节点移进explored
            this.explored.Add(current);
            this.reachable.Remove(current);
            this.AddAjacent(current);
            if (this.reachable.Count == 0)
            {
                return null;
            }
        }
        //到终点的时候从终点往parent
        this.path.Clear();
        var currentCube = destination;
        //设置第一个
        this.path.Push(currentCube);
        // Walks parent links back from the destination, so after the pushes start is on top and
        // Pop yields the cells in walking order.
        while (currentCube.parent != null)
        {
            this.path.Push(currentCube.parent);
            currentCube = currentCube.parent;
        }
        return this.path;
    }


    public void AddAjacent(BattleCube node)
    {
        foreach (var current in node.adjecent)
        {
            // A cube gets a parent only the first time it is seen. Later routes to it never
            // replace that parent.
            if (!this.explored.Contains(current) && !this.reachable.Contains(current))
            {
                current.parent = node;
                current.h = this.H(current, this.destination);
                this.reachable.Add(current);
            }
        }
    }

    public int H(BattleCube start, BattleCube end)
    {
        return Math.Abs(start.pos.x - end.pos.x) + Math.Abs(start.pos.z - end.pos.z);
    }

    public BattleCube FindLowestH()
    {
        // Ties keep the earliest entry in reachable. A cube with h of 256 or more is never picked.
        var h = 256;
        BattleCube result = null;
        for (int i = 0; i < this.reachable.Count; i++)
        {
            if (this.reachable[i].h < h)
            {
                result = this.reachable[i];
                h = this.reachable[i].h;
            }
        }
        return result;
    }
}
