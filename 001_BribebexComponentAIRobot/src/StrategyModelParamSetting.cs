/*
 * Backs a templated WPF form that shows one strategy model's numeric thresholds and moving-average
 * checkboxes, and edits them in Add, Edit or Query mode. A caller first calls OpenStrategyModel,
 * which records the mode and fills the shared _strategyInfo from the API (Edit, Query) or with an
 * empty object (Add). When the control loads, OnLoaded fetches the named template parts, copies
 * _strategyInfo into them outside Add mode, and disables them in Query mode. SaveStrategyModel
 * later reads the parts back into that same _strategyInfo and sends it to the add or modify API
 * call. So OpenStrategyModel must run before the control loads, and loading must finish before
 * saving.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using HSUCF.WPF.Controls;
using IUV.Core;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// Each part is fetched by name with an as-cast, so a template that lacks a name, or uses
    /// another control type for it, leaves that field null.
    /// </summary>
    public class StrategyModelParamSetting : ComponentBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static StrategyModelParamSetting()
        {
            // Makes WPF look up the default style keyed by this exact type, which is where the
            // template with the named parts used by OnLoaded has to come from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyModelParamSetting), new FrameworkPropertyMetadata(typeof(StrategyModelParamSetting)));
        }

        /// <summary>
        /// Returns false only when an API query reports a nonzero ErrorNo, after showing the error
        /// text in a message box; otherwise it returns true. An operation value other than Edit,
        /// Query or Add still returns true but leaves _modelId and _strategyInfo as they were.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenStrategyModel(string modelId, string factorId, AIRobotOperation operation)
        {
            _operation = operation;
            if (operation == AIRobotOperation.Edit)
            {
                _modelId = modelId;
                // Edit loads the stored model by its own id, while Query below loads a back-test
                // model by factorId yet still keeps modelId for the id box.
                AIRobotApiResult<StrategyModelDetailInfo> result = AIRobotStatic.Api.QueryStrategyModel(modelId);
                if (result.ErrorNo == 0)
                {
                    _strategyInfo = result.Result;
                }
                else
                {
                    HsMessageBox.Show("错误：" + result.ErrorInfo, "策略查询失败");
                    return false;
                }
            }
            else if (operation == AIRobotOperation.Query)
            {
                _modelId = modelId;
                AIRobotApiResult<StrategyModelDetailInfo> result = AIRobotStatic.Api.QueryBackTestStrategyModel(factorId);
                if (result.ErrorNo == 0)
                {
                    _strategyInfo = result.Result;
                }
                else
                {
                    HsMessageBox.Show("错误：" + result.ErrorInfo, "策略查询失败");
                    return false;
                }
            }
            else if (operation == AIRobotOperation.Add)
            {
                _modelId = modelId;
                // Add starts from a fresh object, so OnLoaded copies nothing into the controls and
                // they keep their template defaults.
                _strategyInfo = new StrategyModelDetailInfo();
            }
            return true;
        }

        /// <summary>
        /// Copies the form back into _strategyInfo and returns the API result of the add or modify
        /// call, chosen by the mode set in OpenStrategyModel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelIdInfo> SaveStrategyModel()
        {
            // Each HsNumericUpDown.Value is read through .Value, so an empty box throws here. A
            // missing template part or a null _strategyInfo also throws. The catch turns any of
            // these into the -1 result instead of a partial save.
            try
            {
                // The model id box only accepts input in Add mode; in Edit mode it still holds the
                // id that OnLoaded put there.
                _strategyInfo.model_id = (int)_txtModelId.Value.Value;
                _strategyInfo.change_ratio = _txtChangeRatio.Value.Value;
                _strategyInfo.change_ratio_high = _txtChangeRatioHigh.Value.Value;
                _strategyInfo.change_ratio_low = _txtChangeRatioHigh.Value.Value;
                // Turnover days is fixed at 5 rather than read from the form.
                _strategyInfo.turnover_days = 5;
                _strategyInfo.turnover_avg = _txtTurnover.Value.Value;
                _strategyInfo.pe_times = _txtPe.Value.Value;
                _strategyInfo.pb_times = _txtPb.Value.Value;
                _strategyInfo.close = _txtClose.Value.Value;
                _strategyInfo.close_ma5 = _txtClose5Ma.Value.Value;
                // Each average has a single delta control, and its value goes into both the high
                // and low bound. OnLoaded reads back only the high bound, so a stored low bound
                // that differs from the high one is replaced on save.
                _strategyInfo.close_ma5_high = _txtClose5MaDetla.Value.Value;
                _strategyInfo.close_ma5_low = _txtClose5MaDetla.Value.Value;
                _strategyInfo.close_ma10 = _txtClose10Ma.Value.Value;
                _strategyInfo.close_ma10_high = _txtClose10MaDetla.Value.Value;
                _strategyInfo.close_ma10_low = _txtClose10MaDetla.Value.Value;
                _strategyInfo.close_ma20 = _txtClose20Ma.Value.Value;
                _strategyInfo.close_ma20_high = _txtClose20MaDetla.Value.Value;
                _strategyInfo.close_ma20_low = _txtClose20MaDetla.Value.Value;
                _strategyInfo.close_ma30 = _txtClose30Ma.Value.Value;
                _strategyInfo.close_ma30_high = _txtClose30MaDetla.Value.Value;
                _strategyInfo.close_ma30_low = _txtClose30MaDetla.Value.Value;
                _strategyInfo.close_ma60 = _txtClose60Ma.Value.Value;
                _strategyInfo.close_ma60_high = _txtClose60MaDetla.Value.Value;
                _strategyInfo.close_ma60_low = _txtClose60MaDetla.Value.Value;
                _strategyInfo.close_ma120 = _txtClose120Ma.Value.Value;
                _strategyInfo.close_ma120_high = _txtClose120MaDetla.Value.Value;
                _strategyInfo.close_ma120_low = _txtClose120MaDetla.Value.Value;
            }
            catch
            {
                // No API call is made on this path, and the fields assigned before the failure
                // stay changed in _strategyInfo.
                return new AIRobotApiResult<StrategyModelIdInfo>(-1, "保存错误！");
            }
            // Checked maps to 1 and anything else to 0. These reads run outside the try block, so
            // an exception here reaches the caller instead of becoming the -1 result.
            _strategyInfo.indiv_ma5_up = _chkIndivUp5Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indiv_ma10_up = _chkIndivUp10Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indiv_ma20_up = _chkIndivUp20Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indiv_ma30_up = _chkIndivUp30Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indiv_ma60_up = _chkIndivUp60Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indiv_ma120_up = _chkIndivUp120Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indus_ma5_up = _chkIndusUp5Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indus_ma10_up = _chkIndusUp10Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indus_ma20_up = _chkIndusUp20Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indus_ma30_up = _chkIndusUp30Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indus_ma60_up = _chkIndusUp60Ma.IsChecked.Value == true ? 1 : 0;
            _strategyInfo.indus_ma120_up = _chkIndusUp120Ma.IsChecked.Value == true ? 1 : 0;
            // Only Add and Edit send anything, so a Query-mode form gets null and callers must
            // handle that.
            if (_operation == AIRobotOperation.Add)
                return AIRobotStatic.Api.AddStrategyModel(_strategyInfo);
            else if (_operation == AIRobotOperation.Edit)
                return AIRobotStatic.Api.ModStrategyModel(_strategyInfo);
            return null;
        }

        /// <summary>
        /// Template parts can only be found after the template is applied, so the part lookup is
        /// deferred to Loaded from here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategyModelParamSetting() { }

        /// <summary>
        /// Expects OpenStrategyModel to have run already, since it reads _operation, _modelId and
        /// _strategyInfo. It gets each part, fills the parts when the mode is not Add, and locks
        /// them in Query mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _txtModelId = (GetTemplateChild("txtModelId") as HsNumericUpDown);
            // The id can only be typed in Add mode. Edit and Query show the id but keep it fixed,
            // so a save in Edit mode cannot change which model is modified.
            if (_operation == AIRobotOperation.Add)
                _txtModelId.IsEnabled = true;
            else
                _txtModelId.IsEnabled = false;
            // Convert.ToInt32 turns a null _modelId into 0 and throws on text that is not a whole
            // number, so Open must be given a numeric id string or null.
            _txtModelId.Value = Convert.ToInt32(_modelId);

            _txtChangeRatio = (GetTemplateChild("txtChangeRatio") as HsNumericUpDown);
            _txtChangeRatioHigh = (GetTemplateChild("txtChangeRatioHigh") as HsNumericUpDown);
            _txtTurnover = (GetTemplateChild("txtTurnover") as HsNumericUpDown);
            _txtPe = (GetTemplateChild("txtPe") as HsNumericUpDown);
            _txtPb = (GetTemplateChild("txtPb") as HsNumericUpDown);
            _txtClose = (GetTemplateChild("txtClose") as HsNumericUpDown);
            _txtClose5Ma = (GetTemplateChild("txtClose5Ma") as HsNumericUpDown);
            _txtClose5MaDetla = (GetTemplateChild("txtClose5MaDetla") as HsNumericUpDown);
            _txtClose10Ma = (GetTemplateChild("txtClose10Ma") as HsNumericUpDown);
            _txtClose10MaDetla = (GetTemplateChild("txtClose10MaDetla") as HsNumericUpDown);
            _txtClose20Ma = (GetTemplateChild("txtClose20Ma") as HsNumericUpDown);
            _txtClose20MaDetla = (GetTemplateChild("txtClose20MaDetla") as HsNumericUpDown);
            _txtClose30Ma = (GetTemplateChild("txtClose30Ma") as HsNumericUpDown);
            _txtClose30MaDetla = (GetTemplateChild("txtClose30MaDetla") as HsNumericUpDown);
            _txtClose60Ma = (GetTemplateChild("txtClose60Ma") as HsNumericUpDown);
            _txtClose60MaDetla = (GetTemplateChild("txtClose60MaDetla") as HsNumericUpDown);
            _txtClose120Ma = (GetTemplateChild("txtClose120Ma") as HsNumericUpDown);
            _txtClose120MaDetla = (GetTemplateChild("txtClose120MaDetla") as HsNumericUpDown);

            _chkIndivUp5Ma = (GetTemplateChild("chkIndivUp5Ma") as HsCheckBox);
            _chkIndivUp10Ma = (GetTemplateChild("chkIndivUp10Ma") as HsCheckBox);
            _chkIndivUp20Ma = (GetTemplateChild("chkIndivUp20Ma") as HsCheckBox);
            _chkIndivUp30Ma = (GetTemplateChild("chkIndivUp30Ma") as HsCheckBox);
            _chkIndivUp60Ma = (GetTemplateChild("chkIndivUp60Ma") as HsCheckBox);
            _chkIndivUp120Ma = (GetTemplateChild("chkIndivUp120Ma") as HsCheckBox);
            _chkIndusUp5Ma = (GetTemplateChild("chkIndusUp5Ma") as HsCheckBox);
            _chkIndusUp10Ma = (GetTemplateChild("chkIndusUp10Ma") as HsCheckBox);
            _chkIndusUp20Ma = (GetTemplateChild("chkIndusUp20Ma") as HsCheckBox);
            _chkIndusUp30Ma = (GetTemplateChild("chkIndusUp30Ma") as HsCheckBox);
            _chkIndusUp60Ma = (GetTemplateChild("chkIndusUp60Ma") as HsCheckBox);
            _chkIndusUp120Ma = (GetTemplateChild("chkIndusUp120Ma") as HsCheckBox);

            // Edit and Query both have a loaded _strategyInfo to show. This block has to come
            // after all the lookups above, because it writes to every part.
            if (_operation != AIRobotOperation.Add)
            {
                _txtChangeRatio.Value = _strategyInfo.change_ratio;
                _txtChangeRatioHigh.Value = _strategyInfo.change_ratio_high;
                _txtTurnover.Value = _strategyInfo.turnover_avg;
                _txtPe.Value = _strategyInfo.pe_times;
                _txtPb.Value = _strategyInfo.pb_times;
                _txtClose.Value = _strategyInfo.close;
                _txtClose5Ma.Value = _strategyInfo.close_ma5;
                // Only the high bound is shown in the delta box, which is the same box
                // SaveStrategyModel writes into both bounds.
                _txtClose5MaDetla.Value = _strategyInfo.close_ma5_high;
                _txtClose10Ma.Value = _strategyInfo.close_ma10;
                _txtClose10MaDetla.Value = _strategyInfo.close_ma10_high;
                _txtClose20Ma.Value = _strategyInfo.close_ma20;
                _txtClose20MaDetla.Value = _strategyInfo.close_ma20_high;
                _txtClose30Ma.Value = _strategyInfo.close_ma30;
                _txtClose30MaDetla.Value = _strategyInfo.close_ma30_high;
                _txtClose60Ma.Value = _strategyInfo.close_ma60;
                _txtClose60MaDetla.Value = _strategyInfo.close_ma60_high;
                _txtClose120Ma.Value = _strategyInfo.close_ma120;
                _txtClose120MaDetla.Value = _strategyInfo.close_ma120_high;

                // Only a stored 1 shows as checked. For example, a stored 2 appears unchecked and,
                // if saved, goes back as 0.
                _chkIndivUp5Ma.IsChecked = _strategyInfo.indiv_ma5_up == 1;
                _chkIndivUp10Ma.IsChecked = _strategyInfo.indiv_ma10_up == 1;
                _chkIndivUp20Ma.IsChecked = _strategyInfo.indiv_ma20_up == 1;
                _chkIndivUp30Ma.IsChecked = _strategyInfo.indiv_ma30_up == 1;
                _chkIndivUp60Ma.IsChecked = _strategyInfo.indiv_ma60_up == 1;
                _chkIndivUp120Ma.IsChecked = _strategyInfo.indiv_ma120_up == 1;
                _chkIndusUp5Ma.IsChecked = _strategyInfo.indus_ma5_up == 1;
                _chkIndusUp10Ma.IsChecked = _strategyInfo.indus_ma10_up == 1;
                _chkIndusUp20Ma.IsChecked = _strategyInfo.indus_ma20_up == 1;
                _chkIndusUp30Ma.IsChecked = _strategyInfo.indus_ma30_up == 1;
                _chkIndusUp60Ma.IsChecked = _strategyInfo.indus_ma60_up == 1;
                _chkIndusUp120Ma.IsChecked = _strategyInfo.indus_ma120_up == 1;
            }

            // Query shows a back-test model read-only; the id box was already disabled above, so
            // every input ends up locked.
            if (_operation == AIRobotOperation.Query)
            {
                _txtChangeRatio.IsEnabled = false;
                _txtChangeRatioHigh.IsEnabled = false;
                _txtTurnover.IsEnabled = false;
                _txtPe.IsEnabled = false;
                _txtPb.IsEnabled = false;
                _txtClose.IsEnabled = false;
                _txtClose5Ma.IsEnabled = false;
                _txtClose5MaDetla.IsEnabled = false;
                _txtClose10Ma.IsEnabled = false;
                _txtClose10MaDetla.IsEnabled = false;
                _txtClose20Ma.IsEnabled = false;
                _txtClose20MaDetla.IsEnabled = false;
                _txtClose30Ma.IsEnabled = false;
                _txtClose30MaDetla.IsEnabled = false;
                _txtClose60Ma.IsEnabled = false;
                _txtClose60MaDetla.IsEnabled = false;
                _txtClose120Ma.IsEnabled = false;
                _txtClose120MaDetla.IsEnabled = false;

                _chkIndivUp5Ma.IsEnabled = false;
                _chkIndivUp10Ma.IsEnabled = false;
                _chkIndivUp20Ma.IsEnabled = false;
                _chkIndivUp30Ma.IsEnabled = false;
                _chkIndivUp60Ma.IsEnabled = false;
                _chkIndivUp120Ma.IsEnabled = false;
                _chkIndusUp5Ma.IsEnabled = false;
                _chkIndusUp10Ma.IsEnabled = false;
                _chkIndusUp20Ma.IsEnabled = false;
                _chkIndusUp30Ma.IsEnabled = false;
                _chkIndusUp60Ma.IsEnabled = false;
                _chkIndusUp120Ma.IsEnabled = false;
            }
        }

        /// <summary>
        /// Set only in OnLoaded, so SaveStrategyModel must not run before the control has loaded.
        /// </summary>
        private HsNumericUpDown _txtModelId;
        private HsNumericUpDown _txtChangeRatio;
        private HsNumericUpDown _txtChangeRatioHigh;
        private HsNumericUpDown _txtTurnover;
        private HsNumericUpDown _txtPe;
        private HsNumericUpDown _txtPb;
        private HsNumericUpDown _txtClose;
        private HsNumericUpDown _txtClose5Ma;
        private HsNumericUpDown _txtClose5MaDetla;
        private HsNumericUpDown _txtClose10Ma;
        private HsNumericUpDown _txtClose10MaDetla;
        private HsNumericUpDown _txtClose20Ma;
        private HsNumericUpDown _txtClose20MaDetla;
        private HsNumericUpDown _txtClose30Ma;
        private HsNumericUpDown _txtClose30MaDetla;
        private HsNumericUpDown _txtClose60Ma;
        private HsNumericUpDown _txtClose60MaDetla;
        private HsNumericUpDown _txtClose120Ma;
        private HsNumericUpDown _txtClose120MaDetla;

        private HsCheckBox _chkIndivUp5Ma;
        private HsCheckBox _chkIndivUp10Ma;
        private HsCheckBox _chkIndivUp20Ma;
        private HsCheckBox _chkIndivUp30Ma;
        private HsCheckBox _chkIndivUp60Ma;
        private HsCheckBox _chkIndivUp120Ma;
        private HsCheckBox _chkIndusUp5Ma;
        private HsCheckBox _chkIndusUp10Ma;
        private HsCheckBox _chkIndusUp20Ma;
        private HsCheckBox _chkIndusUp30Ma;
        private HsCheckBox _chkIndusUp60Ma;
        private HsCheckBox _chkIndusUp120Ma;
        /// <summary>
        /// Given to OpenStrategyModel and used only to fill the id box when loading; the saved id
        /// comes from the box instead.
        /// </summary>
        private string _modelId;
        /// <summary>
        /// Filled by OpenStrategyModel, read by OnLoaded and changed in place by SaveStrategyModel,
        /// so all three work on the same object.
        /// </summary>
        private StrategyModelDetailInfo _strategyInfo;
        /// <summary>
        /// Set by OpenStrategyModel. It decides which API query is made, whether controls are
        /// filled or locked, and which save call runs.
        /// </summary>
        private AIRobotOperation _operation;
    }
}
