/*
 * Holds an app id together with its list of tab controllers.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace DORRATEC {
    /// <summary>
    /// Lets Unity serialize these public fields inside other objects.
    /// </summary>
    [Serializable]
    public class WhitelabelTabs {

        public string appId;
        public List<UIDownloadTabController> tabs;

    }

}
