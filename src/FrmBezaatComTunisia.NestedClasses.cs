/*
 * Holds the helper types behind the form's async handlers and LINQ predicates. AsyncWaitState runs
 * the startup flow: it enables the controls, offers to resume an unfinished session or resets it,
 * and then waits for the browser driver. OtherOptionsClickState opens the settings dialog and
 * rebuilds the browser when the URL filter changes. StepRunner, AddListClickState and
 * IdleStateMachine each call a form method and complete at once. FilterCache, LeadMatcher,
 * ElementQueryContext and PluginCodeFilter carry predicates over tree nodes, leads and settings,
 * while WaitState and LeadSearchContext set up the waiting timer and progress bar.
 */
using Microsoft.CSharp.RuntimeBinder;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Obsalin
{
	public partial class FrmBezaatComTunisia : FrmWithCallBack
	{
		private sealed partial class AsyncWaitState : IAsyncStateMachine
		{
			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					TaskAwaiter<bool> taskAwaiter;
					// States 0 and 1 both mean InitDriver was awaited, so resuming only collects
					// its result; the branch chosen before the wait has already done its work.
					if (State == 0 || State == 1)
					{
						taskAwaiter = awaiter;
						awaiter = default(TaskAwaiter<bool>);
						State = -1;
						taskAwaiter.GetResult();
					}
					else
					{
						// On the first run the buttons are enabled before any resume question is
						// asked.
						Owner.BtnProses.Enabled = true;
						Owner.BtnActions.Enabled = true;
						Owner.AddLog(BaseConfig<TranslationTexts>.Current.ReadyToStart, global::Module1.SERT("", 174957886), true);
						// Only set by SetAccount when an unfinished session was restored, and
						// cleared here so the question appears once.
						if (Owner.IsLastSessionNotCompleted)
						{
							Owner.IsLastSessionNotCompleted = false;
							string sessionNotCompleted = BaseConfig<TranslationTexts>.Current.SessionNotCompleted;
							string placeholder = global::Module1.SERT("", 834834831);
							// When the SERT placeholder is empty the message is shown unchanged;
							// otherwise the placeholder is replaced with the tool name.
							string message = placeholder.Length == 0 ? sessionNotCompleted : sessionNotCompleted.Replace(placeholder, Owner.ToolName);
							continueLastSession = Owner.ShowAskDialog(global::Module1.SERT("", 1768138395), message, UIStyle.Orange, true);
							int nextState;
							if (continueLastSession)
							{
								Owner.BtnContinue.Visible = true;
								// Rebinds the grids to the restored session lists and marks them
								// changed so they redraw with the resumed data.
								Owner.Log.Datas = Owner.Session.Logs;
								Owner.Log.AdaPerubahan = true;
								Owner.Result.Datas = Owner.Session.Results;
								Owner.Result.AdaPerubahan = true;
								// FrmMenu is typed as object, so its member is reached through a
								// runtime-bound call site that is created once and cached in
								// NameSiteHolder.
								if (NameSiteHolder.NameSetSite == null)
								{
									NameSiteHolder.NameSetSite = CallSite<Action<CallSite, object, Account, string>>.Create(Microsoft.CSharp.RuntimeBinder.Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded, global::Module1.SERT("ࣚ࣬ࣽࣄࣦࣦࣹ࣬ࣧࣼࣝࣥࣽ࣠", 589564041), null, typeof(FrmBezaatComTunisia), new[]
									{
										CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
										CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null),
										CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null)
									}));
								}
								// Passes the account and the restored result count, as a string,
								// to that member.
								NameSiteHolder.NameSetSite.Target(NameSiteHolder.NameSetSite, Owner.FrmMenu, Owner.Account, Owner.Result.Datas.Count.ToString());
								Owner.timerSaveSetting.Enabled = true;
								nextState = 0;
							}
							else
							{
								Owner.BtnContinue.Visible = false;
								// Declining resets paging and scrolling, clears the processing and
								// stop-scroll flags, and gives the session new empty target, log
								// and result lists, which the grids are then rebound to.
								Owner.Session.Page = 1;
								Owner.Session.ScrollKe = 1;
								Owner.Session.IsProcessing = false;
								Owner.Session.IsStopScroll = false;
								Owner.Session.Targets = new List<LeadTarget>();
								Owner.Session.Logs = new List<Log>();
								Owner.Session.Results = new List<Lead>();
								Owner.Log.Datas = Owner.Session.Logs;
								Owner.Log.AdaPerubahan = true;
								Owner.Result.Datas = Owner.Session.Results;
								Owner.Result.AdaPerubahan = true;
								Owner.Session.LastUpdate = DateTime.UtcNow;
								Owner.timerSaveSetting.Enabled = true;
								nextState = 1;
							}
							// Both branches end by starting the driver; nextState only records
							// which branch led to the wait.
							taskAwaiter = Owner.Browser.InitDriver("").GetAwaiter();
							if (!taskAwaiter.IsCompleted)
							{
								State = nextState;
								awaiter = taskAwaiter;
								AsyncWaitState stateMachine = this;
								Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref stateMachine);
								return;
							}
							// When InitDriver has already finished, execution continues without
							// suspending.
							taskAwaiter.GetResult();
						}
					}
				}
				catch (Exception exception)
				{
					// Any exception ends the flow and is passed to the builder instead of being
					// rethrown here.
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		[Serializable]
		private sealed class FilterCache
		{
			/// <summary>
			/// Shared instance whose methods serve as the cached predicates and selectors.
			/// </summary>
			public static readonly FilterCache Instance = new FilterCache();

			/// <summary>
			/// Static delegate slots that hold the instance methods below once they are created, so
			/// each lambda is allocated only once.
			/// </summary>
			public static Func<TreeNode, bool> CheckedNodeFilter;

			public static Func<TreeNode, string> NodeTextSelector;

			public static Func<TreeNode, bool> CheckedNodeFilterAlt;

			public static Func<TreeNode, string> NodeTextSelectorAlt;

			public static Func<TreeNode, bool> CheckedNodeFilterSecond;

			public static Func<TreeNode, string> NodeTextSelectorSecond;

			public static Func<Lead, bool> LeadFilter;

			public static Func<Lead, bool> LeadFilterAlt;

			public static Func<KeyValuePair<string, object>, bool> FirstKeyFilter;

			public static Func<KeyValuePair<string, object>, bool> SecondKeyFilter;

			public static Func<KeyValuePair<string, object>, bool> ThirdKeyFilter;

			public static Func<TreeNode, bool> CheckedNodeFilterThird;

			public static Func<TreeNode, string> NodeTextSelectorThird;

			public static Func<TreeNode, bool> CheckedNodeFilterFourth;

			public static Func<TreeNode, string> NodeTextSelectorFourth;

			public static Func<TreeNode, bool> CheckedNodeFilterFifth;

			public static Func<TreeNode, string> NodeTextSelectorFifth;

			public static Func<Lead, bool> LeadFilterSecond;

			internal bool IsTreeNodeChecked(TreeNode n)
			{
				return n.Checked;
			}

			internal string GetTreeNodeText(TreeNode n)
			{
				return n.Text;
			}

			internal bool IsCheckedNodeForExport(TreeNode n)
			{
				return n.Checked;
			}

			internal string GetNodeName(TreeNode n)
			{
				return n.Name;
			}

			internal bool IsCheckedNodeForSync(TreeNode n)
			{
				return n.Checked;
			}

			internal string GetNodeLabel(TreeNode n)
			{
				return n.Text;
			}

			internal bool IsProgressZero(Lead x)
			{
				return x.Progres == 0;
			}

			/// <summary>
			/// True only for leads whose Progres is 0 and that have a phone number.
			/// </summary>
			internal bool IsUncontactedWithPhone(Lead x)
			{
				if (x.Progres == 0)
				{
					return !x.Phone.IsNullOrEmpty();
				}
				return false;
			}

			internal bool IsFirstKeyMatch(KeyValuePair<string, object> x)
			{
				// Picks the entry whose key equals this SERT constant.
				return x.Key == global::Module1.SERT("", 1884192631);
			}

			internal bool IsSecondKeyMatch(KeyValuePair<string, object> x)
			{
				return x.Key == global::Module1.SERT("⧴⧑⧅⧀⧕⧄", 432220577);
			}

			internal bool IsThirdKeyMatch(KeyValuePair<string, object> x)
			{
				return x.Key == global::Module1.SERT("⫄⫣⫶⫣⫾⫤⫣⫾⫼", 1897736855);
			}

			internal bool IsCheckedNodeForFilter(TreeNode n)
			{
				return n.Checked;
			}

			internal string GetNodeKey(TreeNode n)
			{
				return n.Name;
			}

			internal bool IsNodeSelectedForRun(TreeNode n)
			{
				return n.Checked;
			}

			internal string GetNodeCaption(TreeNode n)
			{
				return n.Text;
			}

			internal bool IsNodeSelectedForRetry(TreeNode n)
			{
				return n.Checked;
			}

			internal string GetNodeDisplayText(TreeNode n)
			{
				return n.Text;
			}

			/// <summary>
			/// True for Progres values below 2, for example 0 or 1 but not 2.
			/// </summary>
			internal bool HasLowProgress(Lead x)
			{
				return x.Progres < 2;
			}
		}

		private sealed class StepRunner
		{
			public int Step;

			public FrmBezaatComTunisia Owner;

			[AsyncStateMachine(typeof(ScrapeStateMachine))]
			[DebuggerStepThrough]
			internal void RunAsync()
			{
				// Starts the machine from State -1 on the caller's thread; the work runs inside
				// Start.
				ScrapeStateMachine g = new ScrapeStateMachine();
				g.Builder = AsyncVoidMethodBuilder.Create();
				g.Owner = this;
				g.State = -1;
				g.Builder.Start(ref g);
			}

			internal sealed partial class ScrapeStateMachine : IAsyncStateMachine
			{
				public int State;

				public AsyncVoidMethodBuilder Builder;

				public StepRunner Owner;

				private WebView2.DevTools.Dom.HtmlElement searchElement;

				private WebView2.DevTools.Dom.HtmlElement nextElement;

				private WebView2.DevTools.Dom.HtmlElement resultElement;

				private AppSession session;

				private string url;

				private WebView2.DevTools.Dom.HtmlElement buttonElement;

				private string keyword;

				private string label;

				private TaskAwaiter<WebView2.DevTools.Dom.HtmlElement> elementAwaiter;

				private TaskAwaiter<string> textAwaiter;

				private TaskAwaiter<bool> boolAwaiter;

				private TaskAwaiter voidAwaiter;

				void IAsyncStateMachine.MoveNext()
				{
					// StartScrape runs synchronously and the builder completes as soon as it
					// returns.
					Owner.Owner.StartScrape();
					Builder.SetResult();
				}

				[DebuggerHidden]
				void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
				{
				}
			}
		}

		private sealed class PluginCodeFilter
		{
			public string Kode;

			internal bool MatchesCode(Pluginsetting x)
			{
				// Selects the plugin settings whose Kd equals Kode.
				return x.Kd == Kode;
			}
		}

		private sealed class WaitState
		{
			public FrmBezaatComTunisia Form;

			public int inSecond;

			internal void ApplyWaitingTimer()
			{
				Form.Waiting.Visible = true;
				// Seconds become milliseconds, for example 5 gives an interval of 5000.
				Form.TimerWaiting.Interval = inSecond * 1000;
				Form.TimerWaiting.Start();
			}
		}

		private sealed class ElementQueryContext
		{
			public string ExtId;

			internal bool MatchesExtId(LeadTarget x)
			{
				// Lets a LINQ query check for targets that share a given ExtId.
				return x.ExtId == ExtId;
			}
		}

		private sealed class LeadSearchContext
		{
			public int Total;

			public FrmBezaatComTunisia Form;

			internal void UpdateProgress()
			{
				// Resets the bar to zero, with its maximum set to the total number of items.
				Form.Progres.Value = 0;
				Form.Progres.Maximum = Total;
				Form.Progres.Visible = true;
			}
		}

		private sealed class LeadMatcher
		{
			/// <summary>
			/// The lead being placed; AddResults compares existing rows with it by ExtId and by
			/// Phone.
			/// </summary>
			public Lead LeadRef;

			internal bool MatchesTargetId(LeadTarget x)
			{
				return x.Id == LeadRef.Id;
			}

			internal bool MatchesLeadExtId(Lead x)
			{
				return x.ExtId == LeadRef.ExtId;
			}

			internal bool MatchesTargetIdSecond(LeadTarget x)
			{
				return x.Id == LeadRef.Id;
			}

			internal bool MatchesLeadPhone(Lead x)
			{
				return x.Phone == LeadRef.Phone;
			}

			internal bool MatchesTargetIdThird(LeadTarget x)
			{
				return x.Id == LeadRef.Id;
			}

			internal bool MatchesTargetIdFourth(LeadTarget x)
			{
				return x.Id == LeadRef.Id;
			}
		}

		private sealed partial class AddListClickState : IAsyncStateMachine
		{
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public object sender;

			public EventArgs EventData;

			public FrmBezaatComTunisia Owner;

			/// <summary>
			/// Holds the async add-list handler's locals between awaits, including the selected
			/// node and the RsApi result.
			/// </summary>
			private string filterText;

			private RsApi<List> pendingResult;

			private RsApi<List> currentResult;

			private TreeNode selectedNode;

			private List<string> selectedKeys;

			private TaskAwaiter<RsApi<List>> resultAwaiter;

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		private sealed class OtherOptionsClickState : IAsyncStateMachine
		{
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public object sender;

			public EventArgs EventData;

			public FrmBezaatComTunisia Owner;

			/// <summary>
			/// The FilterUrls value from before the dialog opened, compared with the new value to
			/// decide whether the browser must be rebuilt.
			/// </summary>
			private string previousFilter;

			private FrmBezaatComTunisiaSetting settingsForm;

			private string currentFilter;

			private TaskAwaiter<bool> awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					TaskAwaiter<bool> taskAwaiter;
					// State 0 means the browser initialisation finished and only its result
					// remains to collect.
					if (State == 0)
					{
						taskAwaiter = awaiter;
						awaiter = default(TaskAwaiter<bool>);
						State = -1;
						taskAwaiter.GetResult();
						currentFilter = null;
					}
					else
					{
						previousFilter = Owner.Session.Config.FilterUrls;
						settingsForm = new FrmBezaatComTunisiaSetting(Owner.Session);
						settingsForm.Render();
						settingsForm.ShowDialog();
						// A dialog closed without OK changes nothing and skips the browser
						// rebuild.
						if (settingsForm.IsOK)
						{
							Owner.SaveSession(true);
							currentFilter = Owner.Session.Config.FilterUrls;
							// Only a changed URL filter tears down the driver and browser and
							// builds a new one, since the filter is applied when the browser is
							// set up.
							if (previousFilter != currentFilter)
							{
								Owner.Driver?.DisposeAsync();
								Owner.Browser?.DisposeBrowser();
								Owner.SetupBrowser();
								taskAwaiter = Owner.Browser.InitBrowser().GetAwaiter();
								if (!taskAwaiter.IsCompleted)
								{
									State = 0;
									awaiter = taskAwaiter;
									OtherOptionsClickState stateMachine = this;
									Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref stateMachine);
									return;
								}
								taskAwaiter.GetResult();
							}
							currentFilter = null;
						}
					}
					// The dialog is disposed on both the normal path and the resumed path, and the
					// catch block disposes it when an error occurs.
					settingsForm.Dispose();
				}
				catch (Exception exception)
				{
					State = -2;
					previousFilter = null;
					settingsForm?.Dispose();
					settingsForm = null;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				previousFilter = null;
				settingsForm = null;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		private sealed partial class IdleStateMachine : IAsyncStateMachine
		{
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public object sender;

			public EventArgs EventData;

			public FrmBezaatComTunisia Owner;

			/// <summary>
			/// Awaiter slot for the refresh handler's state.
			/// </summary>
			private TaskAwaiter Awaiter;
		}
	}
}
