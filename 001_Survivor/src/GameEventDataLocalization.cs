/*
 * Holds one event's translated texts, plus the source texts they were translated from, in a
 * serializable form. The first constructor seeds the translatable fields from the event's
 * originals; the second copies them from an earlier translation. The CreateRef methods fill the
 * underscore fields with reference text, taken either from the event or from an English
 * translation. GameEventData reads title, eventDesc and both selection arrays by index.
 */
using DrabeVan;
using System;
using UnityEngine; 

namespace Survivor
{
    [Serializable]
    public class GameEventDataLocalization
    {
        
        public string title;
        public string _titleOrign; // 紀錄原始的轉英文前的名稱 

        public string eventDesc;
        public string _eventDescOrigin;
        public string[] selectionDescs;
        public string[] _selectionDescsOrigin;
        public string[] selectionDetails;
        public string[] _selectionDetailsOrigin;
        public string status = String.Empty;

        public GameEventDataLocalization() { }

        // 由母文轉英文的情況
        public GameEventDataLocalization(GameEventData data)
        {
            this.title = data.GetOriginTitle();
            this.eventDesc = data.GetOriginDesc();
            this.selectionDescs = data.GetOriginSelectionDescs();
            this.selectionDetails = data.GetOriginSelectionDetails();
            this.status = LocalizationStatusHelper.GetStatusStr(data.localizationStatus);
            CreateRefByGameData(data);
        }

        // 由英文轉英文的情況
        public GameEventDataLocalization(GameEventData data, GameEventDataLocalization lastData)
        {
            // The arrays are shared with lastData rather than copied, so changing an element in
            // one changes it in the other. The underscore reference fields stay null here.
            this.title = lastData.title;
            this.eventDesc = lastData.eventDesc;
            this.selectionDescs = lastData.selectionDescs;
            this.selectionDetails = lastData.selectionDetails;
            this.status = LocalizationStatusHelper.GetStatusStr(data.localizationStatus);
        }

        public void CreateRefByGameData(GameEventData data)
        {
            this._titleOrign = data.GetOriginTitle();
            this._eventDescOrigin = data.GetOriginDesc();
            this._selectionDescsOrigin = data.GetOriginSelectionDescs();
            this._selectionDetailsOrigin = data.GetOriginSelectionDetails();
        }

        public void CreateRefByEnglish(GameEventData cardData, GameEventDataLocalization engLocData)
        {
            this._titleOrign = engLocData.title; 
            this._eventDescOrigin = engLocData.eventDesc;
            this._selectionDescsOrigin = engLocData.selectionDescs;
            this._selectionDetailsOrigin = engLocData.selectionDetails;
        }
    }
}
