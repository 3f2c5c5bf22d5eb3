namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// The answer to an upload: one entry per stored file.
    /// </summary>
    [System.Serializable]
    public class FileResponse : AbstractResponse
    {
        public FilePayload payload;

        [System.Serializable]
        public class FilePayload
        {
            public FileContainer file;

            [System.Serializable]
            public class FileContainer
            {
                public FileItem[] files;
            }
        }

        [System.Serializable]
        public class FileItem
        {
            public string id;
        }
    }
}
