/*
 * Holds six static routed UI commands for the trading actions, and takes their keyboard gestures
 * from the GlobalData.BtnHotKey table. The static constructor runs intHotKey once, before any
 * command property is first read. intHotKey rebuilds each command whose key is in the table and
 * leaves the others as plain commands with no gesture. Each entry has its own try block, so one
 * bad gesture does not stop the rest. The properties return whatever instance the field holds now,
 * so a later call to intHotKey applies an edited table.
 */
using COM.Model;
using System.Windows;
using System.Windows.Input;

namespace EIRT
{
    /// <summary>
    /// 绑定快捷键
    /// </summary>
    public static class DataCommands
    {
        //买入
        static RoutedUICommand cmdBuy = new RoutedUICommand();
        //卖出
        static RoutedUICommand cmdSell = new RoutedUICommand();
        //撤单
        static RoutedUICommand cmdRevoke = new RoutedUICommand();
        //查持仓
        static RoutedUICommand cmdHold = new RoutedUICommand();
        //查委托
        static RoutedUICommand cmdOrder = new RoutedUICommand();
        //查成交
        static RoutedUICommand cmdDeal = new RoutedUICommand();

        /// <summary>
        /// Runs once per AppDomain before the first property read; warnings stay off here, so a bad
        /// gesture at startup is only logged.
        /// </summary>
        static DataCommands()
        {
            intHotKey();
        }

        /// <summary>
        /// Returns true only when none of the six blocks threw; with isShowWaring set, each failing
        /// entry shows its own message box as well as being logged.
        /// </summary>
        public static bool intHotKey(bool isShowWaring = false)
        {
            bool noException = true;
            try
            {
                // A missing key is not an error: the field keeps its current command, and
                // noException is unchanged.
                if (GlobalData.BtnHotKey.ContainsKey("Buy"))
                {
                    InputGestureCollection col = new InputGestureCollection();
                    // KeyGesture throws NotSupportedException when the key and modifiers cannot
                    // form a gesture, for example a letter key with no modifier; the catch below
                    // handles that.
                    col.Add(new KeyGesture(GlobalData.BtnHotKey["Buy"].HotKey, GlobalData.BtnHotKey["Buy"].ModiKeys, GlobalData.BtnHotKey["Buy"].DisplayName));
                    // A new instance replaces the old one rather than changing its gestures, so
                    // anything that kept the earlier instance still uses the old gesture.
                    cmdBuy = new RoutedUICommand("CmdBuy", "CmdBuy", typeof(DataCommands), col);
                }
            }
            catch (System.Exception ex)
            {
                if (isShowWaring)
                {
                    // After this message the field still holds its previous command, so the
                    // earlier gesture, or none at startup, stays in effect.
                    MessageBox.Show("快捷键冲突：" + GlobalData.BtnHotKey["Buy"].ModiKeys + "+" + GlobalData.BtnHotKey["Buy"].HotKey + "，使用系统默认快捷键。");
                }
                HSUCF.WPF.Core.UcfContext.LogError(ex.Message);
                // The method keeps going after a failure, so later entries can still be applied
                // even though the result is false.
                noException = false;
            }
            try
            {
                if (GlobalData.BtnHotKey.ContainsKey("Sell"))
                {
                    InputGestureCollection col = new InputGestureCollection();
                    col.Add(new KeyGesture(GlobalData.BtnHotKey["Sell"].HotKey, GlobalData.BtnHotKey["Sell"].ModiKeys, GlobalData.BtnHotKey["Sell"].DisplayName));
                    cmdSell = new RoutedUICommand("CmdSell", "CmdSell", typeof(DataCommands), col);
                }
            }
            catch (System.Exception ex)
            {
                if (isShowWaring)
                {
                    MessageBox.Show("快捷键冲突：" + GlobalData.BtnHotKey["Sell"].ModiKeys + "+" + GlobalData.BtnHotKey["Sell"].HotKey + "，使用系统默认快捷键。");
                }
                HSUCF.WPF.Core.UcfContext.LogError(ex.Message);
                noException = false;
            }
            try
            {
                if (GlobalData.BtnHotKey.ContainsKey("Revoke"))
                {
                    InputGestureCollection col = new InputGestureCollection();
                    col.Add(new KeyGesture(GlobalData.BtnHotKey["Revoke"].HotKey, GlobalData.BtnHotKey["Revoke"].ModiKeys, GlobalData.BtnHotKey["Revoke"].DisplayName));
                    cmdRevoke = new RoutedUICommand("CmdRevoke", "CmdRevoke", typeof(DataCommands), col);
                }
            }
            catch (System.Exception ex)
            {
                if (isShowWaring)
                {
                    MessageBox.Show("快捷键冲突：" + GlobalData.BtnHotKey["Revoke"].ModiKeys + "+" + GlobalData.BtnHotKey["Revoke"].HotKey + "，使用系统默认快捷键。");
                }
                HSUCF.WPF.Core.UcfContext.LogError(ex.Message);
                noException = false;
            }

            try
            {
                // The table key "Position" feeds cmdHold, so the key and field names differ here.
                if (GlobalData.BtnHotKey.ContainsKey("Position"))
                {
                    InputGestureCollection col = new InputGestureCollection();
                    col.Add(new KeyGesture(GlobalData.BtnHotKey["Position"].HotKey, GlobalData.BtnHotKey["Position"].ModiKeys, GlobalData.BtnHotKey["Position"].DisplayName));
                    cmdHold = new RoutedUICommand("CmdHold", "CmdHold", typeof(DataCommands), col);
                }
            }
            catch (System.Exception ex)
            {
                if (isShowWaring)
                {
                    MessageBox.Show("快捷键冲突：" + GlobalData.BtnHotKey["Position"].ModiKeys + "+" + GlobalData.BtnHotKey["Position"].HotKey + "，使用系统默认快捷键。");
                }
                HSUCF.WPF.Core.UcfContext.LogError(ex.Message);
                noException = false;
            }

            try
            {
                // The table key "Entrust" feeds cmdOrder.
                if (GlobalData.BtnHotKey.ContainsKey("Entrust"))
                {
                    InputGestureCollection col = new InputGestureCollection();
                    col.Add(new KeyGesture(GlobalData.BtnHotKey["Entrust"].HotKey, GlobalData.BtnHotKey["Entrust"].ModiKeys, GlobalData.BtnHotKey["Entrust"].DisplayName));
                    cmdOrder = new RoutedUICommand("CmdOrder", "CmdOrder", typeof(DataCommands), col);
                }
            }
            catch (System.Exception ex)
            {
                if (isShowWaring)
                {
                    MessageBox.Show("快捷键冲突：" + GlobalData.BtnHotKey["Entrust"].ModiKeys + "+" + GlobalData.BtnHotKey["Entrust"].HotKey + "，使用系统默认快捷键。");
                }
                HSUCF.WPF.Core.UcfContext.LogError(ex.Message);
                noException = false;
            }
            try
            {
                // The table key "Record" feeds cmdDeal.
                if (GlobalData.BtnHotKey.ContainsKey("Record"))
                {
                    InputGestureCollection col = new InputGestureCollection();
                    col.Add(new KeyGesture(GlobalData.BtnHotKey["Record"].HotKey, GlobalData.BtnHotKey["Record"].ModiKeys, GlobalData.BtnHotKey["Record"].DisplayName));
                    cmdDeal = new RoutedUICommand("CmdDeal", "CmdDeal", typeof(DataCommands), col);
                }
            }
            catch (System.Exception ex)
            {
                if (isShowWaring)
                {
                    MessageBox.Show("快捷键冲突：" + GlobalData.BtnHotKey["Record"].ModiKeys + "+" + GlobalData.BtnHotKey["Record"].HotKey + "，使用系统默认快捷键。");
                }
                HSUCF.WPF.Core.UcfContext.LogError(ex.Message);
                noException = false;
            }
            // For example, if only the Sell gesture throws, the other five commands are rebuilt
            // and the method returns false.
            return noException;
        }


        /// <summary>
        /// 买入
        /// </summary>
        public static RoutedUICommand CmdBuy
        {
            // Reads the field each time, so a caller gets the instance from the latest intHotKey
            // call.
            get { return DataCommands.cmdBuy; }
        }

        /// <summary>
        /// 卖出
        /// </summary>
        public static RoutedUICommand CmdSell
        {
            get { return DataCommands.cmdSell; }
        }

        /// <summary>
        /// 撤单
        /// </summary>
        public static RoutedUICommand CmdRevoke
        {
            get { return DataCommands.cmdRevoke; }
        }

        /// <summary>
        /// 持仓
        /// </summary>
        public static RoutedUICommand CmdHold
        {
            get { return DataCommands.cmdHold; }
        }

        /// <summary>
        /// 委托
        /// </summary>
        public static RoutedUICommand CmdOrder
        {
            get { return DataCommands.cmdOrder; }
        }

        /// <summary>
        /// 成交
        /// </summary>
        public static RoutedUICommand CmdDeal
        {
            get { return DataCommands.cmdDeal; }
        }
    }
}
