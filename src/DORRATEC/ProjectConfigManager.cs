using System.Threading.Tasks;
using DORRATEC.NetworkService;
using UnityEngine;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// Holds the saved room config of the open spec's project: the room templates its specs share.
    /// </summary>
    public class ProjectConfigManager : MonoBehaviour
    {
        public static ProjectConfigManager Instance;

        /// <summary>
        /// Null for a spec with no project, or a project whose config was never saved.
        /// </summary>
        public ProjectSceneModel projectConfig;

        private void Awake()
        {
            Instance = this;
        }

        public async Task LoadProjectConfig(long projectId)
        {
            projectConfig = projectId == 0 ? null : await RemoteDataService.Instance.GetProjectVSBConfigAsync(projectId.ToString());
        }

        /// <summary>
        /// The id of the project whose config is held, or "" when none is.
        /// </summary>
        public string GetProjectId()
        {
            return projectConfig?.projectId ?? "";
        }

        public Task<bool> SaveProjectConfig()
        {
            return RemoteDataService.Instance.SaveProjectVSBConfigAsync(projectConfig.projectId, projectConfig);
        }
    }
}
