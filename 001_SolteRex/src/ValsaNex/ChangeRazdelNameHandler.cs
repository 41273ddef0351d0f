/*
 * Callback type carrying the sender, a razdel number and a text string.
 */
using System;

namespace ValsaNex
{
    public delegate void ChangeRazdelNameHandler(object sender, int razdel, String text);
}
