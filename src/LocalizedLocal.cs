/*
 * Keeps one LocalizedLocal that lives across scene loads and returns built-in text for a few ids.
 * The language comes from the device's system language: Korean, Thai and Vietnamese have their own
 * text, and every other language gets English.
 */
using UnityEngine;

public partial class LocalizedLocal : MonoBehaviour
{
    void Awake()
    {
        // When an instance already exists, this duplicate destroys its own GameObject at once and
        // stops, so only the first one stays.
        if(instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
        // Keeps the object alive when a new scene loads, so instance still points to a live
        // object.
        DontDestroyOnLoad(this.gameObject);
    }


    /// <summary>
    /// Only ids 233 to 235 and 534 to 536 and 540 have text in each language branch. Any other id
    /// leaves the switch and falls through to the id's digits.
    /// </summary>
    public string GetText(int idx)
    {

        if(Application.systemLanguage == SystemLanguage.Korean)
        {
            switch (idx)
            {
                case 534:
                    return "상자가 열렸어요! 어서 보상을 획득하세요!";
                case 535:
                    return "용사님! 영웅들이 출전을 기다리고 있습니다!";
                case 536:
                    return "에너지가 모두 가득 찼습니다. 용사들에게 출전을 명하세요!";
                case 540:
                    return "원더스톤";
                case 233:
                    return "업데이트 알림";
                case 234:
                    return "새로운 버전이 출시 되었습니다. 업데이트 해주세요!";
                case 235:
                    return "지금 업데이트";
            }
        }

        else if (Application.systemLanguage == SystemLanguage.Thai)
        {
            switch (idx)
            {
                case 534:
                    return "กล่องที่เปิดกำลังรอคุณอยู่";
                case 535:
                    return "นักรบผู้ยิ่งใหญ่ ฮีโร่ของคุณกำลังรอคอยการต่อสู้อยู่!";
                case 536:
                    return "เกจพลังงานของคุณเต็มเปี่ยมแล้ว บัญชาการฮีโร่ของคุณเลย!";
                case 540:
                    return "TheWonderStone";
                case 233:
                    return "การแจ้งเตือนการอัปเดต";
                case 234:
                    return "เวอร์ชันใหม่เปิดตัวแล้ว โปรดอัปเดตเกมของคุณ";
                case 235:
                    return "อัปเดตเดี๋ยวนี้";
            }
        }

        else if (Application.systemLanguage == SystemLanguage.Vietnamese)
        {
            switch (idx)
            {
                case 534:
                    return "Có một hộp đang chờ bạn mở";
                case 535:
                    return "Chiến binh vĩ đại ơi, các anh hùng dưới trướng đang chờ lệnh chiến đấu!";
                case 536:
                    return "Ngăn năng lượng đã đầy.Mau ra lệnh cho các anh hùng đi nào!";
                case 540:
                    return "TheWonderStone";
                case 233:
                    return "THÔNG BÁO CẬP NHẬT";
                case 234:
                    return "ĐÃ CÓ PHIÊN BẢN MỚI.VUI LÒNG CẬP NHẬT TRÒ CHƠI.";
                case 235:
                    return "CẬP NHẬT NGAY";
            }
        }

        else
        { 
            switch (idx)
            {
                case 534:
                    return "An open box is waiting for you";
                case 535:
                    return "Great warrior, your heroes are awaiting battle!";
                case 536:
                    return "Your energy gauge is completely full. Command your heroes!";
                case 540:
                    return "TheWonderStone";
                case 233:
                    return "UPDATE ALERT";
                case 234:
                    return "A NEW VERSION HAS BEEN RELEASED.PLEASE UPDATE YOUR GAME.";
                case 235:
                    return "UPDATE NOW";
            }
        }

        // Any id not matched above is returned as its number in text, so GetText(999) gives "999".
        return idx.ToString();
    }

    public void DestroyMe()
    {
        // Destroys the whole GameObject at once instead of at the end of the frame; the true
        // argument also permits destroying assets.
        DestroyImmediate(this.gameObject, true);
    }
}
