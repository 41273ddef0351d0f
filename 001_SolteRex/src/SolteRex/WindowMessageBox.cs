using System.Windows;

namespace SolteRex
{
    /// <summary>
    /// Standard message boxes of the program: the caption and icon follow the kind of message.
    /// The box is modal to the active window.
    /// </summary>
    public static class WindowMessageBox
    {
        public static MessageBoxResult ShowError(string text)
        {
            return MessageBox.Show(text, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static MessageBoxResult ShowWarning(string text)
        {
            return MessageBox.Show(text, "Предупреждение", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static MessageBoxResult ShowInformation(string text)
        {
            return MessageBox.Show(text, "Информация", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Yes/No question; closing the box answers No.
        /// </summary>
        public static MessageBoxResult ShowQuestion(string text)
        {
            return MessageBox.Show(text, "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }
    }
}
