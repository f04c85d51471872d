/*
 * ProgressDescription carries a progress count, a cancel flag with message, and an event chain in
 * which each entry is a child of the one before; its setters return the same instance so calls can
 * be chained. ProgressCHangeEx builds such chains by appending new, non-empty names to a head.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    public class ProgressDescription
    {
        public ProgressDescription(int eventDeepth)
        {
            // The chain starts as eventDeepth null entries to be filled in later.
            this.Events = new string[eventDeepth];
        }

        public ProgressDescription(params string[] events)
        {
           // Keeps the array given, not a copy, so later changes to it show here.
           this.Events = events;
        }


        /// <param name="events">事件链0-n 第n事件为第n-1事件的子事件</param>
        public ProgressDescription(int max, int value, params string[] events)
        {
            this.Max = max;
            this.Value = value;
            this.Events = events;
        }

        public ProgressDescription(int max, int value, string Event)
        {
            this.Max = max;
            this.Value = value;
            this.Events = new string[] { Event };
        }


        /// <summary>
        /// 停止
        /// </summary>
        public bool isCancel { get; set; } = false;

        /// <summary>
        /// 停止后消息
        /// </summary>
        public string MsgOfCancel { get; set; } = string.Empty;

        public int Max { get; set; }

        public int Value { get; set; }

        /// <summary>
        /// 事件链0-n 第n事件为第n-1事件的子事件
        /// </summary>
        public string[] Events { get; set; }


        /// <summary>
        /// Returns this so calls chain, e.g. new ProgressDescription("Load").SetProperties(10, 3).
        /// </summary>
        public ProgressDescription SetProperties(int max, int value, bool isCancel)
        {
            this.Max = max;
            this.Value = value;
            this.isCancel = isCancel;

            return this;
        }

        public ProgressDescription SetProperties(bool isCancel,string cancelMsg) 
        {
            this.isCancel = isCancel;
            this.MsgOfCancel = cancelMsg;

            return this;
        }


        public ProgressDescription SetProperties(params string[] events)
        {
            this.Events = events;

            return this;
        }

        public ProgressDescription SetMsgOfCancel(string msg)
        {
            this.MsgOfCancel = msg;

            return this;
        }

        public ProgressDescription SetProperties(int max, int value)
        {
            this.Max = max;
            this.Value = value;

            return this;
        }


    }

    public static class ProgressCHangeEx
    {

        public static string[] StringCombine(this string headEvent, params string[] appendEevens)
        {
            // The head goes in unchecked, even if null or empty; appended names are skipped when
            // null, empty or already present. Example: "A" with "B", "", "A", "B" gives ["A",
            // "B"].
            var list = new List<string>(1+ appendEevens.Length);
            list.Add(headEvent);
            for (int i=0;i< appendEevens.Length;i++)
            {
                if (!string.IsNullOrEmpty(appendEevens[i])&&!list.Contains(appendEevens[i]))
                {
                    list.Add(appendEevens[i]);
                }
            }

            return list.ToArray();
        }


        public static string[] StringCombine(this string[] headEvent, params string[] appendEevens)
        {
            if (appendEevens == null)
            {
                // With no appended array the head array itself is returned, not a copy.
                return headEvent;

            }
            var list = new List<string>(headEvent.Length + appendEevens.Length);

            // Duplicates already in the head are kept; only appended names are checked, so ["A",
            // "A"] plus "B" gives ["A", "A", "B"].
            list.AddRange(headEvent);

            for (int i = 0; i < appendEevens.Length; i++)
            {
                if (!string.IsNullOrEmpty(appendEevens[i]) && !list.Contains(appendEevens[i]))
                {
                    list.Add(appendEevens[i]);
                }
            }

            return list.ToArray();
        }
    }
}
