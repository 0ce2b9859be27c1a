/*
 * Loads intro camera animations stored as resources under one folder, and lists which ones exist.
 * The manager is a lazily created singleton. GetAnimList gives the names that LoadAnim accepts,
 * and each LoadAnim result is also kept as the last loaded animation.
 */
using System.Linq;

using DataManagement;

using UnityEngine;

namespace ParkingGame.IntroCameraAnimation
{
 
    public class IntroCameraAnimDataManager : BinaryResourcesDataManager
    {
        public static readonly string animsResourceFolder = "IntroCameraAnimations";

        private static IntroCameraAnimDataManager instance;
        public static IntroCameraAnimDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IntroCameraAnimDataManager();
                }
                return instance;
            }
        }

        private IntroCameraAnimData LastLoadedAnimData { get; set; }


        /// <summary>
        /// Reads the named file through the base LoadData with the folder prefix added. A null
        /// result is returned as null.
        /// </summary>
        public IntroCameraAnimData LoadAnim(string fileName)
        {
            var anim = new IntroCameraAnimData();
            anim = LastLoadedAnimData = this.LoadData<IntroCameraAnimData>(CreateDataPath(fileName));
            
            if (anim == null)
            {
                return null;
            }
            return anim;
        }

        private string CreateDataPath(string fileName)
        {
            return animsResourceFolder +  "/" + fileName;
        }
        
        public string[] GetAnimList()
        {
            // The asset names are sorted, so callers see a stable order.
            var anims = Resources.LoadAll(animsResourceFolder + "/");
            var values = anims.Select(x => x.name).OrderBy(x => x).ToArray();
            return values;
        }
    }
}
