/*
 * Links pairs of line cursors so that moving the X position of one moves the other. An attached
 * property named With is set on a master cursor, with the slave cursor as its value. Its change
 * callback keeps one CursorSynchronizer per master in a static dictionary and hands it the new
 * slave. The synchronizer then copies XValue from master to slave, and from slave to master,
 * through XValueHasChanged handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
	public class CusorSynchroVisible
	{
		#region With attached dependency property
		public static readonly DependencyProperty WithProperty =
				DependencyProperty.RegisterAttached(
					"With",
					typeof(Microsoft.Research.DynamicDataDisplay.Charts.Navigation.LineCursorGraph),
					typeof(CusorSynchroVisible),
					new UIPropertyMetadata((Microsoft.Research.DynamicDataDisplay.Charts.Navigation.LineCursorGraph)null, OnWithChange));

		/// <summary>
		/// Shared across all cursors and keyed by the master, so setting With again on the same
		/// master reuses its synchronizer and only swaps the slave.
		/// </summary>
		static Dictionary<LineCursorGraph, CursorSynchronizer> synchronizers = new Dictionary<LineCursorGraph, CursorSynchronizer>();
		public static void OnWithChange(DependencyObject depo, DependencyPropertyChangedEventArgs depa)
		{
			LineCursorGraph masterCur = depo as LineCursorGraph;
			if (masterCur != null)
			{
				if (!synchronizers.ContainsKey(masterCur))

					synchronizers[masterCur] = new CursorSynchronizer() { MasterCur = masterCur };

				// A null new value, as when With is cleared, detaches the previous slave and
				// leaves the master's handler with nothing to update.
				synchronizers[masterCur].SlaveCur = depa.NewValue as LineCursorGraph;
			}
		}

		public static Microsoft.Research.DynamicDataDisplay.Charts.Navigation.LineCursorGraph GetWith(DependencyObject obj)
		{
			return (Microsoft.Research.DynamicDataDisplay.Charts.Navigation.LineCursorGraph)obj.GetValue(WithProperty);
		}

		public static void SetWith(DependencyObject obj, Microsoft.Research.DynamicDataDisplay.Charts.Navigation.LineCursorGraph value)
		{
			obj.SetValue(WithProperty, value);
		}
		#endregion
	}

	/// <summary>Allows connection between several Lines and notification of changes between owners</summary>
	internal class CursorSynchronizer
    {
        private LineCursorGraph masterCur;
		public LineCursorGraph MasterCur {
			get { return masterCur; }
			set {
				masterCur = value;
				// The handler reads slaveCur when it fires, so a slave assigned later is still
				// followed; value must be non-null because its event is subscribed at once.
				masterCur.XValueHasChanged += (s, e) => { if (slaveCur != null) slaveCur.XValue = masterCur.XValue; };	//master has changed X
			}
		}

		private LineCursorGraph slaveCur;
		public LineCursorGraph SlaveCur {
			get { return slaveCur; }
			set {
				// The old slave is let go, so it no longer drives the master.
				if (slaveCur != null)
					slaveCur.XValueHasChanged -= SlaveXValueHasChanged;
				slaveCur = value;
				if (slaveCur != null)
					slaveCur.XValueHasChanged += SlaveXValueHasChanged;
			}
		}

		private void SlaveXValueHasChanged(object sender, EventArgs e) {
			masterCur.XValue = slaveCur.XValue;					//slave has changed X
		}
	}
}
