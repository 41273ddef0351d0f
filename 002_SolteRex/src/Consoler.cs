/*
 * Writes colored lines to the console and reads a key; Print saves the current foreground color,
 * writes, then restores it, so the caller's color is left as it was.
 */
using System;

namespace SolteRex
{
  public class Consoler
  {
    public static void Print(string text, ConsoleColor color = ConsoleColor.White)
    {
      ConsoleColor tmp = Console.ForegroundColor;
      Console.ForegroundColor = color;
      Console.WriteLine(text);
      Console.ForegroundColor = tmp;      
    }

    public static void NextLine()
    {
      Print("\r\n");
    }

    public static ConsoleKey WaitPressKey(string text= "Нажмите любую клавишу...")
    {
      Print(text);
      return Console.ReadKey(true).Key;
    }
  }
}
