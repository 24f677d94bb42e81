// Uploads a save slot's files (keys, buildings, game database) to the cloud through CloudServicesManager.
using System.IO;

namespace GALMEZA.Game.SaveLoadModule {
    public class CloudSavesLoader : SA.Common.Pattern.Singleton<CloudSavesLoader> {
        public void Save(int saveID) {
            foreach (var fileName in new[] { SaveController.keysFileName + saveID, SaveController.locationFileName + saveID, DataBaseManager.gameDataBaseName }) {
                var path = SaveController.LoadPath + fileName;
                if (File.Exists(path))
                    AutoSingletonMonoBehaviour<CloudServicesManager>.Instance.SaveData(fileName, File.ReadAllBytes(path));
            }
        }
    }
}
