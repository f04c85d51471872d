/*
 * Runs an iterative nearest-center (k-means style) clustering whose distance, center rule and
 * convergence test are supplied by subclasses. Cluste builds k groups from InitialCenters. Each
 * pass then empties the groups, puts every element into the group of its closest center, and
 * recomputes each center with findNewCenter. Passes repeat until IsCenterEqual holds for all k
 * centers. The one ClusterResult is filled in place, so an early return still carries the groups
 * of the last pass.
 */
using System;
using System.Collections.Generic;


namespace QuariLor.Cluster
{
    /// <summary>
    /// 基本最小距离原则
    /// </summary>
    /// <typeparam name="C">中心类型</typeparam>
    /// <typeparam name="T">中心元素类型</typeparam>
    public abstract class Cluster<C, T>
        where C : class
        where T : class
    {
        /// <summary>
        /// 确定一个新的中心
        /// </summary>
        /// <param name="Sps"></param>
        /// <returns></returns>
        protected abstract C findNewCenter(List<T> Sps);
        /// <summary>
        /// 任意两点的距离计算规则
        /// </summary>
        /// <param name="center">中心点元素</param>
        /// <param name="element">需要判断的点元素</param>
        /// <returns></returns>
        protected abstract double GetDistanceToCenter(C center, T element);

        protected abstract bool IsCenterEqual(C c1, C c2);

        public ClusterResult<C, T> Cluste(int k, List<T> Sps)
        {
            ClusterResult<C, T> outPut = new ClusterResult<C, T>();
            var CenterGroups = outPut.CenterGroups;
            // Asking for more clusters than elements returns an empty result with IsAvailable
            // false.
            if (k > Sps.Count)
            {
                return outPut;
            }


            bool changed = true;
            int iteCount = 0;
            //1.用初始中心集合进行点元素集合分类
            var centers = InitialCenters(k, Sps);
            for (int i = 0; i < k; i++)
            {
                CenterGroups.Add(new CenterGroup<C, T>()
                {
                    Center = centers[i]
                });
            }
            while (changed)
            {//当前后数据发生改变时进行该循环
                iteCount++;
                changed = false;   // 一开始设置没有发生改变
                                   // 将一个点元素加入到距离最近的簇中

                //所有中心集合的元素清零
                foreach (var centerGroup in CenterGroups)
                {
                    // Elements are reassigned from scratch each pass, so an element appears in
                    // exactly one group after the inner loop.
                    centerGroup.Elements.Clear();
                }

                for (int i = 0; i < Sps.Count; i++)
                {
                    T data = Sps[i];
                    // 求当前点元素到质心集合的所有质点的距离
                    double[] distance = new double[k];
                    for (int j = 0; j < k; j++)
                    {
                        C c1 = CenterGroups[j].Center;
                        double space = GetDistanceToCenter(c1, data);
                        distance[j] = space;
                    }
                    // 判断哪个距离最短
                    int order = computOrder(distance);
                    // 将该点元素加入距离最近的中心集合
                    CenterGroups[order].Elements.Add(data);
                }
                //所有中心点依次进行迭代
                for (int i = 0; i < k; i++)
                {
                    // 以当前簇的所有点计算新的中心点
                    C newCenter = findNewCenter(CenterGroups[i].Elements);
                    // A null center ends clustering at once: the result keeps the current
                    // assignment, but IsAvailable stays false.
                    if (newCenter == null)
                    {
                        return outPut;
                    }
                    // 比较旧中心与新中心
                    C oldCenter = CenterGroups[i].Center;
                    // Only a center that moved replaces the old one, and any single move forces
                    // another full pass over all elements.
                    if (!IsCenterEqual(newCenter, oldCenter))
                    {//当这两个中心确实有改动时
                        changed = true;  // 表示数据发生改变
                        CenterGroups[i].Center = newCenter;
                    }
                }
            }//一直重复这个过程直到前后的数据不发生改变 
             //当且仅当没有点的类发生变化即点迁移次数为0时，才结束算法
            outPut.IsAvailable = true;
            // Reached only when no center moved in a whole pass.
            return outPut;
        }


        /// <summary>
        /// 基于原始数据根据簇数量K均匀抽取的初始中心集
        /// </summary>
        protected virtual List<C> InitialCenters(int k, List<T> Sps)
        {
            List<C> centers = new List<C>();
            // Cluste has already ensured k is at most the element count, so store is at least 1
            // and indices 0, store, 2·store, … stay in range. For example, 10 elements with k = 3
            // give store 3 and start centers at indices 0, 3 and 6.
            int store = Sps.Count / k;
            for (int i = 0; i < k; i++)
            {
                if (i * store < Sps.Count)
                    if (centers.Count < k)
                        centers.Add(Sps[i * store] as C);
            }
            while (centers.Count < k)
            {
                for (int i = Sps.Count - 1; i > 0; i--)
                {
                    centers.Add(Sps[i] as C);
                }
            }
            return centers;
        }
        /// <summary>
        /// Returns the index of the smallest distance. Because the comparison is strict, a tie goes
        /// to the lowest index: [3, 1, 1] gives 1.
        /// </summary>
        private int computOrder(double[] distances)
        {
            double min = distances[0];
            int order = 0;
            for (int i = 1; i < distances.Length; i++)
            {
                if (distances[i] < min)
                {
                    min = distances[i];
                    order = i;
                }
            }
            return order;
        }
    }
}
