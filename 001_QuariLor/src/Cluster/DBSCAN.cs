/*
 * Groups items by density using a caller-supplied distance function, in two variants.
 * SimpleExecute seeds a cluster from the first unvisited item and takes only that seed's direct
 * neighbors within minR. Later seeds may pull items away when they are closer, and finally every
 * group smaller than minPts is folded into one group of Type -2. Execute instead floods outward
 * recursively through FindNear, so chains of items within minR share one type. It then labels
 * groups smaller than minPts as -2 without merging them.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace QuariLor.Cluster
{
    /// <summary>
    /// 这是一个内部类，客户端在使用DBSCAN类的时候不会接触这个类
    /// </summary>
    class Obj<T>
    {
        public readonly T InputObj;
        /// <summary>
        /// 索引：用来选择查找哪个obj
        /// </summary>
        public int Index { get; set; } = 0;
        /// <summary>
        /// 是否已访问过：在不同点处之间跳跃切换
        /// </summary>
        public bool IsVisited { get; set; } = false;
        /// <summary>
        /// 类型：当类型是-1时，说明这是噪点。但是注意，当一开始给所有obj类型标志为-1时，噪声点的范围可能会不精确，
        /// 因为メ核心点﹣边界点╮关系是单向的，所以当某点A在前期被标记为噪声点时，后期又有另一类的核心点P查找到达它时，它会被改为边界点
        /// （这样避免了浪费时间再去找核心点P的边界范围identifiesWithin）
        /// </summary>
        public int Type { get; set; } = -1;
        /// <summary>
        /// Wraps one input item; Index is assigned separately by Execute and used by FindNear to
        /// skip the item itself.
        /// </summary>
        public Obj(T inputObj)
        {
            this.InputObj = inputObj;
        }
    }
    class ObjDis<T> : Obj<T>
    {
        /// <summary>
        /// 暂时分了组后，与中心的距离
        /// </summary>
        [System.ComponentModel.Description("暂时分了组后，与中心的距离")]
        public double DisToCenter { get; set; } = double.MaxValue;
        /// <summary>
        /// Scratch distance from the seed currently being examined. It is copied into DisToCenter
        /// only when the item is actually assigned to that seed's cluster.
        /// </summary>
        public double TempDisToCenter { get; set; } = double.MaxValue;
        public ObjDis(T inputObj) : base(inputObj)
        {

        }
    }
    /// <summary>
    /// Immutable pair of a target item and its precomputed distance, searched by ObjEx.DistanceTo.
    /// </summary>
    class DistanceTo<T>
    {
        public readonly T InputObj;//inputObj是要与本身进行距离比较的目标
        public readonly double Distance;
        public DistanceTo(T inputObj, double dist) { InputObj = inputObj; Distance = dist; }
    }
    class ObjEx<T>
    {
        public readonly T InputObj;
        /// <summary>
        /// 是否已访问过：在不同点处之间跳跃切换
        /// </summary>
        public bool IsVisited { get; set; } = false;
        /// <summary>
        /// 类型：当类型是-1时，说明这是噪点。但是注意，当一开始给所有obj类型标志为-1时，噪声点的范围可能会不精确，
        /// 因为メ核心点﹣边界点╮关系是单向的，所以当某点A在前期被标记为噪声点时，后期又有另一类的核心点P查找到达它时，它会被改为边界点
        /// （这样避免了浪费时间再去找核心点P的边界范围identifiesWithin）
        /// </summary>
        public int Type { get; set; } = -2;
        public double DistanceToCenter { get; set; } = Double.MaxValue;
        /// <summary>
        /// Must be filled before DistanceTo is called; the list is searched linearly.
        /// </summary>
        public List<DistanceTo<T>> DistanceTos { get; set; }//_inputObj与其他所有obj的距离未排序，也不分核心点还是边界点
        public ObjEx(T inputObj)
        {
            this.InputObj = inputObj;
        }
        /// <summary>
        /// Finds the stored distance whose target Equals the other object's item, returning the
        /// first match. It returns NaN when no entry matches.
        /// </summary>
        public double DistanceTo(ObjEx<T> obj)
        {
            foreach (var d in DistanceTos)
            {
                var i = d.InputObj;
                if (i.Equals(obj.InputObj))
                {
                    return d.Distance;
                }
            }
            return double.NaN;
        }
    }
    public class DBSCAN
    {
        #region FangShi 预先不知道要聚成几类的聚类方法
        /// <summary>
        /// 预先不知道要聚成几类的聚类方法，区别Execute，在找到一类之后，不会再对类中的子元素遍历
        /// </summary>
        [System.ComponentModel.Description("预先不知道要聚成几类的聚类方法，区别Execute，在找到一类之后，不会再对类中的子元素遍历")]
        public static List<Group<T>> SimpleExecute<T>(IEnumerable<T> inputs, int minPts, double minR, Func<T, T, double> getRadiusMethod)
        {

            // With fewer items than minPts no cluster can form, so every item is returned in one
            // group of Type -1.
            if (inputs.Count() < minPts)
            {
                return new List<Group<T>>()
                {
                    new Group<T>(){ Type = -1 }.ListAddRange(inputs)
                };
            }

            var totalObjs = new List<ObjDis<T>>(inputs.Count());
            foreach (var i in inputs)
            {
                totalObjs.Add(new ObjDis<T>(i));
            }
            int typeCount = 0;


            // Reused for every seed and cleared before each scan, holding the items strictly
            // closer than minR to the current seed.
            List<ObjDis<T>> neighbors = new List<ObjDis<T>>(totalObjs.Count - 1);
            do
            {
                // Takes the first unvisited item in input order as the next seed. The do-while
                // condition guarantees one exists on every pass.
                var found = totalObjs.First(t => t.IsVisited == false);
                found.IsVisited = true;

                neighbors.Clear();
                foreach (var item in totalObjs)
                {
                    if (item.Equals(found)) continue;
                    // Every other item gets its distance to this seed recorded in TempDisToCenter,
                    // even items already in another cluster; later steps compare this against
                    // DisToCenter.
                    item.TempDisToCenter = getRadiusMethod(found.InputObj, item.InputObj);
                    if (item.TempDisToCenter < minR)
                    {
                        neighbors.Add(item);
                    }
                }
                // The +1 counts the seed itself. With minPts 3, a seed with 2 neighbors forms a
                // cluster and a seed with 1 neighbor becomes noise (-2).
                if (neighbors.Count + 1 < minPts)
                {
                    found.Type = -2;
                }
                else
                {
                    // Cluster types start at 1, which keeps them apart from -1 (untouched) and -2
                    // (noise).
                    typeCount++;
                    found.Type = typeCount;//这里条件允许，但并不知道找出来的这一组一共有多少个点


                    foreach (var neighbor in neighbors)
                    {
                        // Only items already holding a positive cluster type count as taken here.
                        // Noise and untouched items are always claimed by the new cluster.
                        bool isVisited = neighbor.Type > 0;
                        if (isVisited)
                        {
                            // A taken item moves only if it is no farther from this seed than from
                            // the seed that claimed it; an equal distance still moves it.
                            if (neighbor.TempDisToCenter > neighbor.DisToCenter)
                            { continue; }//已访问且是边界点时，另起临时类标志重新计算得出的距离大于现在的距离，则此次重新计算无效
                        }

                        // The old type is kept so the cluster the item is leaving can be checked
                        // below.
                        int neighborLastType = neighbor.Type;
                        neighbor.Type = typeCount;
                        neighbor.IsVisited = true;
                        // Neighbors are marked visited, so they never become seeds themselves; a
                        // cluster is never expanded beyond the seed's direct neighbors.
                        neighbor.DisToCenter = neighbor.TempDisToCenter;//相同点可能会被重复计算类，使最后一类重新计算得出的距离最终有效，这样做到了重新归类
                        if (!isVisited)
                        {
                        }
                        else
                        {
                            // Where is evaluated lazily and this neighbor's Type has just changed,
                            // so the query covers only the members left behind in the old cluster.
                            var sameTypeGroup = totalObjs.Where(t => t.Type == neighborLastType);

                            // If the old cluster has dropped below minPts, each remaining member
                            // joins the new cluster when it lies within minR of this seed.
                            // Otherwise it joins when it lies within minR of any of the seed's
                            // neighbors, checked in order and stopping at the first hit.
                            if (sameTypeGroup.Count() < minPts)
                            {
                                foreach (var obj in sameTypeGroup)
                                {
                                    obj.TempDisToCenter = getRadiusMethod(found.InputObj, obj.InputObj);
                                    if (obj.TempDisToCenter < minR)
                                    {
                                        obj.Type = typeCount;
                                        obj.DisToCenter = obj.TempDisToCenter;
                                    }
                                    else
                                    {
                                        foreach (var item in neighbors)
                                        {
                                            if (obj == item) continue;

                                            obj.TempDisToCenter = getRadiusMethod(item.InputObj, obj.InputObj);
                                            if (obj.TempDisToCenter < minR)
                                            {
                                                obj.Type = typeCount;
                                                obj.DisToCenter = obj.TempDisToCenter;
                                                break;
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            while (totalObjs.Exists(t => t.IsVisited == false));

            // Every item ends the loop either as a seed (noise or cluster type) or as a neighbor
            // (cluster type). The groups are built from those final types, keeping a handle on the
            // noise group if one exists.
            Group<T> notMatchGroup = null;

            var groups = new List<Group<T>>();

            foreach (var item in totalObjs)
            {
                var findGroup = groups.Find(t => t.Type == item.Type);
                if (findGroup == null)
                {
                    findGroup = new Group<T>() { Type = item.Type };
                    groups.Add(findGroup);
                }
                findGroup.List.Add(item.InputObj);
                if (findGroup.Type == -2)
                {
                    notMatchGroup = findGroup;
                }
            }

            // The index advances only when nothing is removed. Example with minPts 3 and group
            // sizes {type 1: 5, type 2: 2, -2: 1}: type 2 is appended to the noise group, leaving
            // {type 1: 5, -2: 3}.
            for (int i = 0; i < groups.Count;)
            {
                var group = groups[i];
                if (group.List.Count >= minPts || group.Type == -2)
                {
                    i++;
                    continue;
                }

                // The noise group is created on demand when small clusters exist but no seed was
                // ever marked as noise.
                if (notMatchGroup == null)
                {
                    notMatchGroup = new Group<T>() { Type = -2 };
                    groups.Add(notMatchGroup);
                }
                notMatchGroup.List.AddRange(group.List);
                groups.RemoveAt(i);
            }

            return groups;
        }

        #endregion

        #region FangShiInstance
        /// <summary>
        /// 输出项目
        /// </summary>
        /// <param name="inputs">全部要处理的点</param>
        /// <param name="minPts">分组元素数小于minPts时视为噪点</param>
        /// <param name="minR">每个点的范围圆半径</param>
        /// <returns></returns>
        public static List<Group<T>> Execute<T>(List<T> inputs, int minPts, double minR, Func<T, T, double> getRadiusMethod)
        {

            // Index records each item's position so FindNear can skip the node it is expanding
            // from.
            var objs = new List<Obj<T>>();
            for (int i = 0; i < inputs.Count; i++)
            {
                objs.Add(new Obj<T>(inputs[i]) { Index = i });
            }
            int currentFindType = 0;

            for (int i = 0; i < objs.Count; i++)
            {
                var current = objs[i];
                if (current.IsVisited)
                {
                    continue;
                }
                else
                {
                    current.IsVisited = true;

                    // Each unvisited item starts a new type counting from 0. Items reached through
                    // FindNear never start their own type.
                    current.Type = currentFindType;
                    currentFindType++;

                    // The recursion reaches every unvisited item connected to the start through
                    // steps of at most minR. With minR 10 and distances A–B 8, B–C 9 and A–C 17,
                    // all three get A's type.
                    FindNear<T>(current, objs, getRadiusMethod, minR);
                }
            }

            //数量小于minPts的分组当作噪点
            var sGs = objs.GroupBy(t => t.Type);
            // Grouping keeps the order in which types first appear. Each group smaller than minPts
            // is relabelled -2 on its own, so several -2 groups can be returned.
            var groups = new List<Group<T>>();
            foreach (var item in sGs)
            {
                var g = new Group<T>(item.Select(t => t.InputObj));
                if (g.List.Count < minPts)
                    g.Type = -2;
                else
                    g.Type = item.Key;

                groups.Add(g);
            }
            return groups;
        }




        /// <summary>
        /// Depth-first expansion. Each newly reached item is marked visited before recursing, so no
        /// item is assigned twice and the recursion ends once no unvisited item lies within reach.
        /// </summary>
        private static void FindNear<T>(Obj<T> currentNode, List<Obj<T>> totalNodes, Func<T, T, double> getRadiusMethod, double minR)
        {
            for (int i = 0; i < totalNodes.Count; i++)
            {
                var found = totalNodes[i];
                if (found.Index == currentNode.Index)
                    continue;

                if (found.IsVisited)
                    continue;

                var t = getRadiusMethod(currentNode.InputObj, found.InputObj);

                // The comparison is inclusive here (≤ minR), while SimpleExecute uses a strict <
                // minR.
                if (t <= minR)
                {
                    found.IsVisited = true;
                    found.Type = currentNode.Type;

                    FindNear(found, totalNodes, getRadiusMethod, minR);
                }
            }
        }
        #endregion
    }
}
