/*
 * Base types for a selectable tree shown in a bound view. Each TreeNode wraps a model that
 * implements IChoosable and forwards the model's change notifications as its own. Setting
 * IsChoosed pushes the value down to all descendants. GetChileChoosedNodes collects the selected
 * models below a node.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.Security.AccessControl;
using System.Security.Policy;

namespace AlveTix.OtherModel
{
    public abstract class BaseTreeNode : INotifyPropertyChanged
    {
        /// <summary>
        /// RaisePropertyChanged的简写
        /// </summary>
        /// <param name="prop"></param>
        protected void risPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        /// <summary>
        /// RaisePropertyChanged的简写
        /// </summary>
        /// <param name="prop"></param>
        protected void risPropertyChanged(PropertyChangedEventArgs prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, prop);
        }

        #region 声明
        public event PropertyChangedEventHandler PropertyChanged;

        public string Description { get; set; }
        public string Tips { get; set; }
        #endregion


        #region bussiness



        /// <summary>
        /// 是否有子节点
        /// </summary>
        public virtual bool HasChild { get { return false; } }
        #endregion
    }
    /// <summary>
    /// C is the concrete node type itself, so Nodes holds children of the same type and recursion
    /// over them stays typed.
    /// </summary>
    public abstract class TreeNode<T, C> : BaseTreeNode where T : IChoosable where C : TreeNode<T, C>
    {
        #region 声明
        public TreeNode(T model)
        {
            Model = model;
            if (Model != null)
            {
                // The subscription is made once, in the constructor. Replacing Model later through
                // its setter does not move the handler to the new model.
                Model.PropertyChanged += Model_PropertyChanged;
            }

        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            risPropertyChanged(e);
        }

        public T Model { get; set; }

        public ObservableCollection<C> Nodes { get; set; } = new ObservableCollection<C>();

        public override bool HasChild { get { return Nodes.Count > 0; }  }
        #endregion

        #region bussiness

        /// <summary>
        /// 同步广播给所有的子节点
        /// </summary>
        public bool IsChoosed
        {
            get
            {

                if (Model == null)
                    return false;



                return Model.IsChoosed;
            }
            // A node without a model ignores the value, and its children are not updated either.
            set
            {

                if (Model == null)
                {
                    return;
                }
                Model.IsChoosed = value;
                risPropertyChanged("IsChoosed");
                // Every child's setter repeats this loop, so one assignment reaches all
                // descendants that have a model.
                foreach (var item in Nodes)
                {
                    item.IsChoosed = value;
                }
            }
        }


        /// <summary>
        /// Walks depth-first. Each child is checked before its own subtree is visited.
        /// </summary>
        private List<T> getChileChoosedNodes(TreeNode<T, C> chile)
        {

            List<T> lst = new List<T>();
            foreach (var node in chile.Nodes)
            {
                if (node.IsChoosed)
                    lst.Add(node.Model);
                lst.AddRange(getChileChoosedNodes(node));
            }
            return lst;
        }

        /// <summary>
        /// 获取所有的子节点选中项
        /// </summary>
        /// <returns></returns>
        public List<T> GetChileChoosedNodes()
        {
            // The node's own model is never included, only descendants. For a root with a selected
            // child A that has a selected child B, the result is [A.Model, B.Model].
            List<T> lst = new List<T>();
            foreach (var chile in Nodes)
            {
                if (chile.IsChoosed)
                    lst.Add(chile.Model);
                lst.AddRange(getChileChoosedNodes(chile));
            }
            return lst;
        }
        #endregion
    }
}
