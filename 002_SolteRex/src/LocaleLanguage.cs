namespace SolteRex
{
    /// <summary>
    /// Перечисление языков локализации
    /// </summary>
    public enum LocaleLanguage
    {
        /// <summary>
        /// Неизвестный язык
        /// </summary>
        Unknow,

        /// <summary>
        /// Русский язык
        /// </summary>
        Russian,

        /// <summary>
        /// Английский язык
        /// </summary>
        English,

        /// <summary>
        /// Французский язык
        /// </summary>
        French,

        /// <summary>
        /// Немецкий язык
        /// </summary>
        German,

        /// <summary>
        /// Казахский язык
        /// </summary>
        Kazakh,

        /// <summary>
        /// Украинский язык
        /// </summary>
        Ukrain,
    }
}
