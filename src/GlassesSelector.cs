using UnityEngine;
using System.Collections.Generic;
using Function.DataStructure;

namespace Function.User.GlassesSelectionManagement
{
    /// <summary>
    /// Keeps the models that the last filter found and the one whose colour was chosen.
    /// </summary>
    public class GlassesSelector : MonoBehaviour
    {
        // Inspector assigned.
        public ColorManager ExternalColorManager;

        private List<ModelInfo> _modelInfoList = new List<ModelInfo>();




        public ModelInfo CurrentSelectedGlassesInfo { get; private set; }


        /// <summary>
        /// Called by FilterManager with the models it found; their colours are offered in that
        /// order.
        /// </summary>
        public void SetModelInfoList(List<ModelInfo> modelInfoList)
        {
            _modelInfoList = modelInfoList;
            ExternalColorManager.DisplayColorOption(_modelInfoList);
        }


        /// <summary>
        /// The index is the place in the list, as ColorManager passes it.
        /// </summary>
        public void OnSelect(int index)
        {
            CurrentSelectedGlassesInfo = _modelInfoList[index];
        }
    }
}
