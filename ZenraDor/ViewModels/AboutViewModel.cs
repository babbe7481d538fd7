/*
 * Backs an about screen. ResetData fills fixed label texts, the build and version numbers from the
 * platform IAppVersion dependency service, and a mode name derived from Settings.CurrentMode.
 * InitializeData runs that reset first and only then stores the pocket id. ChangeModeCmd flips the
 * stored mode between Skiman and WaitingLine and refreshes the shown name. Every property setter
 * compares before assigning, so writing an unchanged value raises no PropertyChanged notification.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Input;

using Xamarin.Forms;

using ZenraDor.Helpers;
using ZenraDor.Controllers;
using ZenraDor.Interfaces;
using ZenraDor.ViewModels;
using ZenraDor.Entities.Common;
using ZenraDor.Platform.Common.Connection;

namespace ZenraDor.ViewModels
{
	public class AboutViewModel : OffLineMenuViewModel
	{

		#region Properties

		/// <summary>
		/// Backing fields for the bound properties below; they change only through the setters,
		/// which notify the view.
		/// </summary>
		private string iconName;
        private string modeTitle;
        private string modeName;
        private string versionTitle;
		private string buildTitle;
        private string pocketIdTitle;

        private int buildNumber;
        private string versionName;
        private string pocketId;

        [DataMember]
        public string IconName
        {
            get { return iconName; }
            set
            {
                if (iconName != value)
                {
                    iconName = value;
                    OnPropertyChanged(nameof(IconName));
                }
            }
        }

        [DataMember]
        public string ModeTitle {
			get { return modeTitle; }
			set {
				if (modeTitle != value) {
					modeTitle = value;
					OnPropertyChanged (nameof (ModeTitle));
				}
			}
		}

		[DataMember]
		public string ModeName {
			get { return modeName; }
			set {
				if (modeName != value) {
					modeName = value;
					OnPropertyChanged (nameof (ModeName));
				}
			}
		}

		[DataMember]
		public string VersionTitle {
			get { return versionTitle; }
			set {
				if (versionTitle != value) {
					versionTitle = value;
					// Raises the notification with a literal name rather than nameof, so renaming
					// this property also means editing this string.
					OnPropertyChanged ("VersionTitle");
				}
			}
		}

		[DataMember]
		public string BuildTitle {
            get { return buildTitle; }
            set {
                if (buildTitle != value) {
					buildTitle = value;
					OnPropertyChanged (nameof (BuildTitle));
				}
			}
		}

        [DataMember]
        public string PocketIdTitle
        {
            get { return pocketIdTitle; }
            set
            {
                if (pocketIdTitle != value)
                {
                    pocketIdTitle = value;
                    OnPropertyChanged(nameof(PocketIdTitle));
                }
            }
        }

        [DataMember]
		public int BuildNumber {
			get { return buildNumber; }
			set {
				if (buildNumber != value) {
					buildNumber = value;
					OnPropertyChanged (nameof (BuildNumber));
				}
			}
		}

		[DataMember]
		public string VersionName {
			get { return versionName; }
			set {
				if (versionName != value) {
					versionName = value;
					OnPropertyChanged (nameof (VersionName));
				}
			}
		}

		[DataMember]
		public string PocketId {
			get { return pocketId; }
			set {
				if (pocketId != value) {
					pocketId = value;
					OnPropertyChanged (nameof (PocketId));
				}
			}
		}

		/// <summary>
		/// Assigned in BindCommands; the private setter keeps the view from replacing it.
		/// </summary>
		public ICommand ChangeModeCmd { get; private set; }

		#endregion Properties

		#region CTor

		public AboutViewModel(INavigationMediator navigationItem)
            : base(navigationItem)
        {}

        public AboutViewModel(INavigationMediator navigationItem, IConnectionService connService)
            : base(navigationItem, connService)
        {}

        #endregion CTor

        /// <summary>
        /// ResetData does not touch PocketId, so the id stored after it is the one the screen
        /// shows.
        /// </summary>
        public void InitializeData(string csPocketId) {
            ResetData();

            PocketId = csPocketId;
        }

		public override void ResetData() {

            // The base reset runs first, so the values assigned below are the ones left in place.
            base.ResetData();

			Title = "A propos de Ellevik Mobile";
			IconName = "ellevik_logo";

			VersionTitle = "Version";
			BuildTitle = "Build";
            PocketIdTitle = "Code Pocket";

			// Both numbers come from the global IAppVersion instance, looked up once for each
			// value.
			BuildNumber = DependencyService.Get<IAppVersion> (DependencyFetchTarget.GlobalInstance).GetBuildNumber();
			VersionName = DependencyService.Get<IAppVersion> (DependencyFetchTarget.GlobalInstance).GetVersionNumber();

			ModeTitle = "Mode";
			// Any mode other than Skiman or WaitingLine gives an empty name; the switch below
			// assigns the same names for those two modes, so it leaves this result as it is.
			ModeName = GetModeName();

			switch(Settings.CurrentMode) {
			case PocketMode.Skiman:
				ModeName = "Skiman";
				break;

			case PocketMode.WaitingLine:
				ModeName = "File";
				break;
			}
		}

		#region commands

		protected override void BindCommands() {

			base.BindCommands();

			// Skiman becomes WaitingLine, and any other mode, including WaitingLine, becomes
			// Skiman; ModeName is then recomputed from the newly stored setting.
			ChangeModeCmd = new Command (()=>{

				if(Settings.CurrentMode == PocketMode.Skiman) {
					Settings.CurrentMode = PocketMode.WaitingLine;
				} else {
					Settings.CurrentMode = PocketMode.Skiman;
				}

				ModeName = GetModeName();
			});
		}

		#endregion commands

		#region private methods

        /// <summary>
        /// Maps the stored mode to its display text, for example WaitingLine to "File"; unmatched
        /// modes return string.Empty.
        /// </summary>
        private string GetModeName() {

            string sModeName = string.Empty;

            switch (Settings.CurrentMode) {
                case PocketMode.Skiman:
                    sModeName = "Skiman";
                    break;

                case PocketMode.WaitingLine:
                    sModeName = "File";
                    break;
            }

            return sModeName;
        }

        #endregion private methods

    }
}
