/*
 * Declares the contracts for supplying layout content to grid nodes: IAddGridContent looks up a
 * layout for a node, and IGridContentSetter adds user selection and the grid's total height.
 * IPlugProviders lists the available layouts and raises an event when that list changes.
 * MySelectionMode names the single, multiple, extended and column selection modes.
 */
using System;
using AlveTix.OtherModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.Generic;

namespace MyUiLibrary
{
    [Description("能获取指定的插件")]
    public interface IAddGridContent
    {
        [Description("获取指定的Content")]
        WokingLayOutDesign.BaseWorkingLayOut GetGridPlugIn(IGridNode plugInName);

    }
    public interface IGridContentSetter:IAddGridContent
    {
        [Description("用户选择填充content，用Tag来记录传递插件的名称")]
        WokingLayOutDesign.BaseWorkingLayOut SelectGridPlugIn(IGridNode plugInName);
        [Description("指定整个Grid的长度")]
        double GetTotalHeight();

    }
}
namespace MyUiLibrary.WokingLayOutDesign
{
    public interface IPlugProviders
    {
        event Action OnPlugInListChanged;
        IEnumerable<MyUiLibrary.WokingLayOutDesign.BaseWorkingLayOut> ProvideBaseWorkingLayOuts();
    }
}
namespace MyUiLibrary
{
    public enum MySelectionMode
    {
        Single,
        Multiple,
        Extended,
        SingleColumn,
        ExtendedColumn
    }

}
