/*
 * Holds the game's languages in one static registry, fills two of them with built-in text in the
 * static constructor, and tracks which language is current. The static constructor builds the "en"
 * and "ru" tables, passes "en" to Init so it becomes both the base and the current language, then
 * registers "ru". Because it runs before any other member is used, Sl is ready on first access.
 * Localized components join through AddItem and leave through RemoveItem, and ChangeLanguage
 * pushes the new language into every registered one before raising LanguageChanged. Lookups return
 * the key itself when a language or key is missing.
 */
using System.Collections.Generic;
using SimpleLocalization;
using UnityEngine;

namespace SimpleLocalization.Models
{
    /// <summary>
    /// Simple Localization static model
    /// </summary>
    public static class Sl
    {
        /// <summary>
        /// Called after changing current language
        /// </summary>
        public static event System.Action<SlLanguage> LanguageChanged;

        /// <summary>
        /// Base language '_languages[0]'
        /// </summary>
        public static SlLanguage BaseLanguage { get; private set; }
        /// <summary>
        /// Current language
        /// </summary>
        public static SlLanguage CurrentLanguage { get; private set; }

        /// <summary>
        /// Contains all languages
        /// </summary>
        private static Dictionary<string, SlLanguage> _languages = new Dictionary<string, SlLanguage>();
        /// <summary>
        /// Contains all items with localization component
        /// </summary>
        private static readonly List<SlItem> _items = new List<SlItem>();

        /// <summary>
        /// Called after initialization class
        /// </summary>
        /// <param name="baseLanguage">Base localization languages</param>
        public static void Init(SlLanguage baseLanguage)
        {
            // Only the first call takes effect. The static constructor already calls Init with the
            // "en" table, so any later outside call returns here and cannot replace the base
            // language.
            if (BaseLanguage != null)
                return;

            BaseLanguage = baseLanguage;
            // The base language is also put in the dictionary, so it takes part in id lookups and
            // in cycling like any other language.
            AddLanguage(BaseLanguage);
            // Starting on the base language makes CurrentLanguage non-null from static
            // construction on. GetValue(key), ChangeLanguage and SlItem.Awake read it without a
            // null check.
            CurrentLanguage = BaseLanguage;
        }
        /// <summary>
        /// Add new language
        /// </summary>
        /// <param name="language">Adding new language</param>
        public static void AddLanguage(SlLanguage language)
        {
            // A second table under an id that is already present is dropped, not merged, so the
            // first table registered for an id stays in use.
            if (!_languages.ContainsKey(language.Id))
                _languages.Add(language.Id, language);
        }

        /// <summary>
        /// Move to next language in list
        /// </summary>
        public static void ChangeLanguage()
        {
            // Cycles through the languages in the dictionary's enumeration order and wraps after
            // the last. With the two built-in languages, current "en" is index 0 and becomes 1, so
            // it switches to "ru". From "ru", index 1 becomes 2, which equals Count, so it wraps
            // to 0 and returns to "en".
            var langs = GetLanguages();
            int index = langs.IndexOf(CurrentLanguage);

            index += 1;
            if (index >= langs.Count)
                index = 0;
            // Goes through the id overload, so items are refreshed and LanguageChanged is raised
            // exactly as for a direct switch.
            ChangeLanguage(langs[index].Id);
        }
        /// <summary>
        /// Change language
        /// </summary>
        /// <param name="languageId">Language id for change</param>
        public static void ChangeLanguage(string languageId)
        {
            // Asking for the current language or an unknown id returns without doing anything.
            // Items are then left untouched, and LanguageChanged is raised only on a real change.
            if (CurrentLanguage.Id == languageId || !_languages.ContainsKey(languageId))
                return;

            CurrentLanguage = _languages[languageId];
            // Every registered item is rewritten before listeners are told, so a LanguageChanged
            // handler already sees the new texts. Each item receives the new id explicitly,
            // together with the key it stores itself.
            foreach (var item in _items)
				item.SetValue(CurrentLanguage.Id, item.LocalizationKey);
            
            // The null check is needed because invoking an event that has no subscribers throws a
            // NullReferenceException.
            if (LanguageChanged != null)
                LanguageChanged(CurrentLanguage);
        }

        /// <summary>
        /// Get list of available languages
        /// </summary>
        /// <returns>List of available languages</returns>
        public static List<SlLanguage> GetLanguages()
        {
            // A new list is built on each call, so callers may reorder or trim it without touching
            // the registry. The SlLanguage objects inside are the same instances the registry
            // holds.
            List<SlLanguage> result = new List<SlLanguage>();
            foreach (var lang in _languages.Values)
            {
                result.Add(lang);
            }
            return result;
        }
        /// <summary>
        /// Check if language is exist
        /// </summary>
        /// <param name="languageId">Language id for exist check</param>
        /// <returns>Return exist status of language</returns>
        public static bool IsLanguageExist(string languageId)
        {
            return _languages.ContainsKey(languageId);
        }
        /// <summary>
        /// Get value from specific language by key
        /// </summary>
        /// <param name="languageId">Language id</param>
        /// <param name="key">Value key</param>
        /// <returns>Return value by key</returns>
        public static string GetValue(string languageId, string key)
        {
            // An unknown id only logs a warning and returns the key unchanged, so a UI text shows
            // the key rather than failing.
            if (!IsLanguageExist(languageId))
            {
                Debug.LogWarning(languageId + " is not exist");
                return key;
            }

            // A known language may still lack the key; SlLanguage.GetValue then also logs and
            // returns the key.
            return _languages[languageId].GetValue(key);
        }
        
        /// <summary>
        /// Plural-aware variant: the named language picks one of the comma-separated forms stored
        /// under the key, chosen by number as traced in SlLanguage.GetValue. It uses the same
        /// unknown-language fallback as the overload above.
        /// </summary>
        public static string GetValue(string languageId, string key, int number)
        {
            if (!IsLanguageExist(languageId))
            {
                Debug.LogWarning(languageId + " is not exist");
                return key;
            }
            
            return _languages[languageId].GetValue(key, number);
        }
        
        /// <summary>
        /// Get value from current language by key
        /// </summary>
        /// <param name="key">Value key</param>
        /// <returns>Return value by key</returns>
        public static string GetValue(string key)
        {
            // Reads the current language with no existence check. That is sound because
            // CurrentLanguage is set during static construction and is only ever replaced by a
            // registered language.
            return CurrentLanguage.GetValue(key);
        }
        
        public static string GetValue(string key, int number)
        {
            // Plural form from the current language; for example, while "ru" is current,
            // GetValue("NSeconds", 2) gives the third form.
            return CurrentLanguage.GetValue(key, number);
        }
        
        /// <summary>
        /// Add item to the list of localized items
        /// </summary>
        /// <param name="item">Adding item</param>
        internal static void AddItem(SlItem item)
        {
            // Each component is held once, so registering twice would not make ChangeLanguage
            // rewrite it twice.
            if (_items.Contains(item)) return;
            _items.Add(item);
        }
        /// <summary>
        /// Remove item from the list of localized items
        /// </summary>
        /// <param name="item">Removing item</param>
        internal static void RemoveItem(SlItem item)
        {
            // Removing a component that was never registered, or was already removed, is a no-op.
            if (!_items.Contains(item)) return;
            _items.Remove(item);
        }
        
        /// <summary>
        /// Runs once, before the first use of any Sl member, and builds the whole built-in text
        /// set. Keys are set pairwise on both tables. A key set on only one table would make
        /// lookups in the other log a warning and return the key. SetValue overwrites, so if a key
        /// appeared twice on a table, its last value would win.
        /// </summary>
        static Sl()
        {
            // "en" and "ru" are the ids that callers pass to ChangeLanguage and GetValue and that
            // SlItem uses. The second argument is only the display Name, which lookups never read.
            var base_en = new SlLanguage("en", "English");
            var base_ru = new SlLanguage("ru", "Русский");
            
            //Game Title
            base_en.SetValue("GAMETITLE", "玩坏火柴人");
            // Values are plain display text and are returned verbatim by GetValue; nothing here is
            // escaped or formatted.
            base_ru.SetValue("GAMETITLE", "ЛОМАЙ МЕНЯ ПОЛНОСТЬЮ");
            //Begin Screen
            base_en.SetValue("PlayTip", "按住然后放掉");
            base_ru.SetValue("PlayTip", "Нажми и держи");
            base_en.SetValue("Play", "开始");
            base_ru.SetValue("Play", "Играть");
            base_en.SetValue("Replays", "回放");
            base_ru.SetValue("Replays", "Повторы");
            base_en.SetValue("MoreGames", "3DM汉化");
            base_ru.SetValue("MoreGames", "Ещё Игры");
            base_en.SetValue("Exit", "退出");
            base_ru.SetValue("Exit", "Выход");
            //Select level
            base_en.SetValue("Back", "返回");
            base_ru.SetValue("Back", "Назад");
            base_en.SetValue("SELECTLEVEL", "关卡选择");
            base_ru.SetValue("SELECTLEVEL", "ВЫБОР УРОВНЯ");
            //Replays
            base_en.SetValue("REPLAYS", "回放");
            base_ru.SetValue("REPLAYS", "ПОВТОРЫ");
            base_en.SetValue("ComingSoonLevels", "新关卡很快上线……");
            base_ru.SetValue("ComingSoonLevels", "Новые уровни скоро будут...");
            base_en.SetValue("Level", "关卡");
            base_ru.SetValue("Level", "Уровень");
            base_en.SetValue("Vehicle", "载具");
            base_ru.SetValue("Vehicle", "Транспорт");
            base_en.SetValue("Score", "得分");
            base_ru.SetValue("Score", "Счёт");
            //Gameplay UI
            base_en.SetValue("LOADING", "载入中……");
            base_ru.SetValue("LOADING", "ЗАГРУЗКА...");
            base_en.SetValue("PREVPOSE", "前一姿势");
            // A value may contain \n, which a UI Text renders as a line break. The "ru" pose
            // labels are split over two lines, while the "en" ones stay on one line.
            base_ru.SetValue("PREVPOSE", "ПРЕД\nПОЗА");
            base_en.SetValue("NEXTPOSE", "下一姿势");
            base_ru.SetValue("NEXTPOSE", "СЛЕД\nПОЗА");
            base_en.SetValue("VEHICLES", "载具");
            base_ru.SetValue("VEHICLES", "ТРАНСПОРТ");
            base_en.SetValue("PROPS", "道具");
            base_ru.SetValue("PROPS", "РЕКВИЗИТ");
            base_en.SetValue("CHARACTER", "角色");
            base_ru.SetValue("CHARACTER", "ПЕРСОНАЖ");
            base_en.SetValue("START", "开始");
            base_ru.SetValue("START", "СТАРТ");
            base_en.SetValue("RESET", "恢复");
            base_ru.SetValue("RESET", "ЗАНОВО");
            base_en.SetValue("EJECT", "射出");
            base_ru.SetValue("EJECT", "ВЫБРОС");
            base_en.SetValue("DONE", "完成");
            base_ru.SetValue("DONE", "ГОТОВО");
            //Menus
            base_en.SetValue("SELECT PLACE", "选择位置");
            base_ru.SetValue("SELECT PLACE", "ВЫБЕРИТЕ МЕСТО");
            // Keys are compared exactly and case-sensitively, so "SCORE" here and "Score" above
            // are separate entries, each with its own value. Keys may also contain spaces and
            // apostrophes, as "SELECT PLACE" and "Rabbit's Hole" do.
            base_en.SetValue("SCORE", "得分");
            base_ru.SetValue("SCORE", "СЧЁТ");
            base_en.SetValue("BEST", "最佳");
            base_ru.SetValue("BEST", "ЛУЧШИЙ");
            base_en.SetValue("VEHICLE SELECT", "车辆选择");
            base_ru.SetValue("VEHICLE SELECT", "ВЫБОР ТРАНСПОРТА");
            base_en.SetValue("PROPS SELECT", "道具选择");
            base_ru.SetValue("PROPS SELECT", "ВЫБОР РЕКВИЗИТА");
            base_en.SetValue("CHARACTER SELECT", "角色选择");
            base_ru.SetValue("CHARACTER SELECT", "ВЫБОР ПЕРСОНАЖА");
            base_en.SetValue("DISMOUNT COMPLETED", "成功到达");
            base_ru.SetValue("DISMOUNT COMPLETED", "БРОСОК ЗАВЕРШЕН");
            base_en.SetValue("LEVEL RECORD", "!!! 新纪录 !!!");
            base_ru.SetValue("LEVEL RECORD", "!!! НОВЫЙ РЕКОРД !!!");
            base_en.SetValue("AGAIN", "再来一次");
            base_ru.SetValue("AGAIN", "ЕЩЁ РАЗ");
            base_en.SetValue("TO MENU", "前往菜单");
            base_ru.SetValue("TO MENU", "В МЕНЮ");
            base_en.SetValue("REPLAY", "回放");
            base_ru.SetValue("REPLAY", "ПОВТОР");
            base_en.SetValue("GET FREE COINS!", "获得免费硬币！");
            base_ru.SetValue("GET FREE COINS!", "ПОЛУЧИ МОНЕТЫ!");
            //Reward
            base_en.SetValue("Coins Earned", "获得硬币：");
            base_ru.SetValue("Coins Earned", "Заработано монет:");
            base_en.SetValue("Damage Score", "伤害得分：");
            base_ru.SetValue("Damage Score", "Счёт Повреждений:");
            base_en.SetValue("Air Time Score", "滞空时间得分：");
            base_ru.SetValue("Air Time Score", "Счёт в Воздухе:");
            base_en.SetValue("Flip Score", "翻滚得分：");
            base_ru.SetValue("Flip Score", "Счёт Кувырков:");
            base_en.SetValue("Bone Breaking Score", "断骨得分：");
            base_ru.SetValue("Bone Breaking Score", "Счёт Переломов Костей:");
            base_en.SetValue("Dismemberment Score", "肢体断离得分：");
            base_ru.SetValue("Dismemberment Score", "Счёт Расчленений:");
            base_en.SetValue("Vehicle Breaking Score", "载具损坏得分：");
            base_ru.SetValue("Vehicle Breaking Score", "Счёт Поломок Транспорта:");
            //SlDialog
            base_en.SetValue("OK", "确认");
            base_ru.SetValue("OK", "ОК");
            base_en.SetValue("Cancel", "取消");
            base_ru.SetValue("Cancel", "Отмена");
            base_en.SetValue("Resume", "恢复");
            base_ru.SetValue("Resume", "Продолжить");
            base_en.SetValue("ToMenu", "返回菜单");
            base_ru.SetValue("ToMenu", "В Меню");
            base_en.SetValue("Watch", "观看");
            base_ru.SetValue("Watch", "Смотреть");
            base_en.SetValue("PauseDialog", "游戏已暂停");
            base_ru.SetValue("PauseDialog", "ИГРА НА ПАУЗЕ");
            base_en.SetValue("ExitDialog", "要退出游戏吗?");
            base_ru.SetValue("ExitDialog", "Хочешь выйти из игры?");
            // {0} is left untouched by GetValue. It is replaced only if the caller formats the
            // returned string, so every table's value for such a key needs the same placeholder.
            base_en.SetValue("BuyDialog", "要购买{0}吗?");
            base_ru.SetValue("BuyDialog", "Хочешь купить {0}?");
            // The value ends with a space, so text appended to the returned string stays separated
            // from the label.
            base_en.SetValue("ReplaySpeed", "speed: ");
            base_ru.SetValue("ReplaySpeed", "скорость: ");
            base_en.SetValue("InputPlaceholder", "输入文本");
            base_ru.SetValue("InputPlaceholder", "Введи текст сюда...");
            base_en.SetValue("SaveReplayDialog", "输入文件名保存");
            base_ru.SetValue("SaveReplayDialog", "Введи имя повтора для сохранения");
            base_en.SetValue("ReplayEmptyDialog", "未输入文本无法保存");
            base_ru.SetValue("ReplayEmptyDialog", "Не могу сохранить повтор без имени");
            base_en.SetValue("ReplayExistsDialog", "文件名为{0}的回放文件已存在");
            base_ru.SetValue("ReplayExistsDialog", "Повтор с именем {0} существует");
            base_en.SetValue("ReplayDeleteDialog", "要删除回放{0}吗?");
            base_ru.SetValue("ReplayDeleteDialog", "Хочешь удалить повтор {0}?");
            base_en.SetValue("NotEnoughMemoryDialog", "存储空间不足");
            base_ru.SetValue("NotEnoughMemoryDialog", "Недостаточно свободной памяти");
            base_en.SetValue("ReplayDialog", "要播放记录吗?");
            base_ru.SetValue("ReplayDialog", "Хочешь начать запись повтора?");
            //Level Goals
            base_en.SetValue("GoalScore", "得分");
            base_ru.SetValue("GoalScore", "Набери");
            //Break
            base_en.SetValue("GoalBreak", "Break");
            base_ru.SetValue("GoalBreak", "Cломай");
            base_en.SetValue("GoalBones", "bones");
            base_ru.SetValue("GoalBones", "кости");
            base_en.SetValue("GoalBreakHead", "head");
            base_ru.SetValue("GoalBreakHead", "голову");
            base_en.SetValue("GoalBreakSpine", "spine");
            base_ru.SetValue("GoalBreakSpine", "спину");
            base_en.SetValue("GoalBreakArm", "arm");
            base_ru.SetValue("GoalBreakArm", "руку");
            base_en.SetValue("GoalBreakLeg", "leg");
            base_ru.SetValue("GoalBreakLeg", "ногу");
            //Make
            base_en.SetValue("GoalMake", "达成");
            base_ru.SetValue("GoalMake", "Сделай");
            //Air
            base_en.SetValue("GoalAir", "最长滞空");
            base_ru.SetValue("GoalAir", "Пробудь в воздухе");
            base_en.SetValue("GoalWithoutVehicle", "without vehicle");
            base_ru.SetValue("GoalWithoutVehicle", "без транспорта");
            //Hit
            base_en.SetValue("GoalHitHead", "head");
            base_ru.SetValue("GoalHitHead", "головой");
            base_en.SetValue("GoalHitSpine", "spine");
            base_ru.SetValue("GoalHitSpine", "спиной");
            base_en.SetValue("GoalHitArm", "arm");
            base_ru.SetValue("GoalHitArm", "рукой");
            base_en.SetValue("GoalHitLeg", "leg");
            base_ru.SetValue("GoalHitLeg", "ногой");
            //Velocity
            base_en.SetValue("GoalVelocity", "载具达到 {0} km/h");
            // The km/h figure comes from formatting {0}; the unit is part of each language's
            // value, not something added by code.
            base_ru.SetValue("GoalVelocity", "Набери скорость {0} км/ч");
            //TNT
            base_en.SetValue("GoalTNT", "引爆 {0} 枚TNT");
            base_ru.SetValue("GoalTNT", "Взорви {0} TNT");
            //Pain
            base_en.SetValue("GoalArrows", "被箭射中");
            base_ru.SetValue("GoalArrows", "Получи повреждения от стрел");
            base_en.SetValue("GoalSaws", "被锯片锯伤");
            base_ru.SetValue("GoalSaws", "Получи повреждения от пил");
            base_en.SetValue("GoalAlive", "without head break");
            base_ru.SetValue("GoalAlive", "без перелома головы");
            //Move
            base_en.SetValue("GoalMeters", "移动");
            base_ru.SetValue("GoalMeters", "Двигайся");
            // The "en" value is a single space, so GetValue returns exactly that one-space string
            // where "ru" returns a phrase.
            base_en.SetValue("GoalOnce", " ");
            base_ru.SetValue("GoalOnce", "за бросок");
            //Level Done
            base_en.SetValue("GoalsCompleted", "全目标达成");
            base_ru.SetValue("GoalsCompleted", "Все задания завершены");
            
            //Level Titles
            base_en.SetValue("Simple Stairs", "楼梯");
            // Level, vehicle, prop and character names are themselves the keys. When a table lacks
            // one of them, the fallback shows the key, which is the name as written here.
            base_ru.SetValue("Simple Stairs", "Простые Ступеньки");
            base_en.SetValue("Slide Down", "斜坡");
            base_ru.SetValue("Slide Down", "Спуск");
            base_en.SetValue("Straight Line", "直线");
            base_ru.SetValue("Straight Line", "Прямая");
            base_en.SetValue("Rabbit's Hole", "兔子坑");
            base_ru.SetValue("Rabbit's Hole", "Кроличья Нора");
            base_en.SetValue("Big Stairs", "大楼梯");
            base_ru.SetValue("Big Stairs", "Большие Ступени");
            base_en.SetValue("Big Slide Down", "大斜坡");
            base_ru.SetValue("Big Slide Down", "Большой Спуск");
            base_en.SetValue("Fun Fans", "乐趣扇片");
            base_ru.SetValue("Fun Fans", "Весёлые лопасти");
            base_en.SetValue("Let's Dance", "来尬舞");
            base_ru.SetValue("Let's Dance", "Потанцуем");
            base_en.SetValue("Monster's Jaws", "巨兽之颚");
            base_ru.SetValue("Monster's Jaws", "Пасть Монстра");
            base_en.SetValue("Pinball", "钉球戏");
            base_ru.SetValue("Pinball", "Пинбол");
            base_en.SetValue("Meteor Shower", "流星雨");
            base_ru.SetValue("Meteor Shower", "Метеоритный Дождь");
            base_en.SetValue("Pendulums vs Fans", "摇锤 VS 风扇");
            base_ru.SetValue("Pendulums vs Fans", "Маятники против Лопастей");
            base_en.SetValue("Arrows Shower", "箭雨");
            base_ru.SetValue("Arrows Shower", "Дождь из Стрел");
            base_en.SetValue("Saws", "锯子");
            base_ru.SetValue("Saws", "Пилы");
            base_en.SetValue("Choose your Path", "选择路径");
            base_ru.SetValue("Choose your Path", "Выбери свой Путь");
            base_en.SetValue("3 Holes", "3个洞");
            base_ru.SetValue("3 Holes", "3 Ямы");
            base_en.SetValue("ZigZag", "Z形路");
            base_ru.SetValue("ZigZag", "ЗигЗаг");
            base_en.SetValue("Stairs and Holes", "楼梯与坑");
            base_ru.SetValue("Stairs and Holes", "Ступени и Ямы");
            //Vehicles Props
            base_en.SetValue("None", "无");
            base_ru.SetValue("None", "Нет");
            //Vehicles
            base_en.SetValue("Shop Cart", "购物车");
            base_ru.SetValue("Shop Cart", "Тележка");
            base_en.SetValue("Chair", "椅子");
            base_ru.SetValue("Chair", "Кресло");
            base_en.SetValue("Scooter", "滑板车");
            base_ru.SetValue("Scooter", "Самокат");
            base_en.SetValue("Bed", "床");
            base_ru.SetValue("Bed", "Кровать");
            base_en.SetValue("Skate", "滑板");
            base_ru.SetValue("Skate", "Скейт");
            base_en.SetValue("Big Skate", "大滑板");
            base_ru.SetValue("Big Skate", "Большой Скейт");
            base_en.SetValue("Moped", "助力车");
            base_ru.SetValue("Moped", "Мопед");
            base_en.SetValue("Bike", "摩托");
            base_ru.SetValue("Bike", "Мотоцикл");
            base_en.SetValue("Fitball", "健身球");
            base_ru.SetValue("Fitball", "Фитбол");
            base_en.SetValue("Jeep", "吉普");
            base_ru.SetValue("Jeep", "Джип");
            base_en.SetValue("Sportbike", "运动赛车");
            base_ru.SetValue("Sportbike", "Спортбайк");
            base_en.SetValue("Sportcar", "跑车");
            base_ru.SetValue("Sportcar", "Спорткар");
            base_en.SetValue("Truck", "卡车");
            base_ru.SetValue("Truck", "Грузовик");
            base_en.SetValue("Rocket", "火箭");
            base_ru.SetValue("Rocket", "Ракета");
            //Props
            base_en.SetValue("Brick Wall", "砖墙");
            base_ru.SetValue("Brick Wall", "Кирпичная Стена");
            base_en.SetValue("Cinder Brick Wall", "煤渣砖砌墙");
            base_ru.SetValue("Cinder Brick Wall", "Шлакоблочная Стена");
            base_en.SetValue("Small Ramp", "小斜坡");
            base_ru.SetValue("Small Ramp", "Маленькая Рампа");
            base_en.SetValue("Medium Ramp", "中斜坡");
            base_ru.SetValue("Medium Ramp", "Средняя Рампа");
            base_en.SetValue("Big Ramp", "大斜坡");
            base_ru.SetValue("Big Ramp", "Большая Рампа");
            base_en.SetValue("Steam", "Steam");
            base_ru.SetValue("Steam", "Пар");
            base_en.SetValue("Arrow Turrel", "箭炮台");
            base_ru.SetValue("Arrow Turrel", "Турель со Стрелами");
            base_en.SetValue("Bomb Turrel", "炸药炮台");
            base_ru.SetValue("Bomb Turrel", "Турель с Бомбами");
            base_en.SetValue("Sticky Bomb Turrel", "沾粘炸药炮台");
            base_ru.SetValue("Sticky Bomb Turrel", "Турель с Липкими Бомбами");
            base_en.SetValue("Saw", "锯片");
            base_ru.SetValue("Saw", "Пила");
            base_en.SetValue("Speed Boost", "加速器");
            base_ru.SetValue("Speed Boost", "Ускорение");
            base_en.SetValue("TNT Wall", "TNT墙");
            base_ru.SetValue("TNT Wall", "Стена TNT");
            //Characters
            base_en.SetValue("Simple", "普通");
            base_ru.SetValue("Simple", "Простой");
            base_en.SetValue("Big", "大");
            base_ru.SetValue("Big", "Большой");
            base_en.SetValue("Zombie", "丧尸");
            base_ru.SetValue("Zombie", "Зомби");
            //LanguageReferences
            base_en.SetValue("NPoints", "点,点");
            // Plural entries are comma-separated forms read only by the GetValue(key, number)
            // overloads. "ru" stores three forms, and "en" stores two identical ones, so a count
            // ending in 2–4 falls back to its first form. With "ru": 21 gives "очко", 12 gives
            // "очков" and 3 gives "очка".
            base_ru.SetValue("NPoints", "очков,очко,очка");
            base_en.SetValue("NTimes", "次,次");
            base_ru.SetValue("NTimes", "раз,раз,раза");
            base_en.SetValue("NFlips", "跟斗,跟斗");
            base_ru.SetValue("NFlips", "кувырков,кувырок,кувырка");
            base_en.SetValue("NSeconds", "秒,秒");
            base_ru.SetValue("NSeconds", "секунд,секунду,секунды");
            base_en.SetValue("NVehicleParts", "载具部位,载具部位");
            base_ru.SetValue("NVehicleParts", "частей транспорта,часть транспорта,части транспорта");
            base_en.SetValue("NParts", "部位,部位");
            base_ru.SetValue("NParts", "частей,часть,части");
            base_en.SetValue("NMeters", "米,米");
            base_ru.SetValue("NMeters", "метров,метр,метра");
            
            // Makes "en" the base and current language. BaseLanguage is still null at this point,
            // so this is the Init call that takes effect.
            Init(base_en);
            
            // "ru" is only registered, not selected; the game stays on "en" until ChangeLanguage
            // is called.
            AddLanguage(base_ru);
        }
    }
}
