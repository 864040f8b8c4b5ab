/*
 * Singleton asset that serves fixed user-facing texts for dialogs and short notices. It is loaded
 * from a fixed path before the first scene and reloaded lazily by Instance. The texts are
 * expression-bodied properties, not serialized fields, so editing the Messages asset does not
 * change them.
 */
using UnityEngine;

namespace Scriptables
{
    [CreateAssetMenu(fileName = "Messages", menuName = "ScriptableObjects/Messages")]
    public class Messages : AutoLoaded
    {
        private const string assetPath = "Assets/AppSettings/Messages.asset";
        private static Messages _instance;

        public static Messages Instance
        {
            get
            {
                if (_instance == null)
                {
                    LoadAsset();
                }

                return _instance;
            }
        }

        #region Dialogs
        /// <summary>
        /// Two placeholders for string.Format-style filling: the first argument goes to {0} and the
        /// second to {1}, so argument order decides the wording.
        /// </summary>
        public string AssetUploadingErrorMessage => "Error loading asset: {0}, Error: {1}";
        public string SaveChangesBeforeQuitWarningMessage => "Are you sure you want to exit without saving?";
        public string DeleteConfirmationMessageFormat => "Are you sure you want to delete {0}?";
        /// <summary>
        /// The \n escape breaks the text into two lines, and the spaces around it stay in the
        /// output.
        /// </summary>
        public string SomethingWentWrong => "Something went wrong. \n Check your internet conection and try again.";
        /// <summary>
        /// Each "...Format" text takes one argument at {0}, the item that was being saved, fetched,
        /// deleted, updated or sent.
        /// </summary>
        public string SomethingWentWrongSavingFormat => "Something went wrong when you tried to save {0}. \n Check your internet conection and try again.";
        public string SomethingWentWrongGetingFormat => "Something went wrong when you tried to get {0}. \n Check your internet conection and try again.";
        public string SomethingWentWrongDeletingFormat => "Something went wrong when you tried to delete {0}. \n Check your internet conection and try again.";
        public string SomethingWentWrongUpdatingFormat => "Something went wrong when you tried to update {0}. \n Check your internet conection and try again.";
        public string SomethingWentWrongSentFormat => "Something went wrong when you tried to sent {0}. \n Check your internet conection and try again.";
        /// <summary>
        /// {0} takes the album limit; with 5 the text reads "You can have a maximum of 5 personal
        /// albums".
        /// </summary>
        public string PersonalAlbomsLimitFormat => "You can have a maximum of {0} personal albums";
        public string DeleteAccountConfirmation => "This action will permanently delete your account and all associated data. This process cannot be undone. \n Are you sure you want to proceed?";

        public string PostUploaded => "The advertisement has been uploaded and now in review";
        public string Deleted => "Deleted";
        public string Saved => "Saved";
        public string Updated => "Updated";
        public string Sent => "Sent";
        /// <summary>
        /// With "Profile" at {0} this gives "Profile successfully updated".
        /// </summary>
        public string UpdatedFormat => "{0} successfully updated";
        #endregion

        /// <summary>
        /// Loads the asset before the first scene, even though the texts do not depend on its
        /// contents.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void LoadAsset()
        {
            _instance = LoadAsset<Messages>(assetPath);
        }
    }
}
