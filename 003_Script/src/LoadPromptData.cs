/*
 * Serializable row holding an Id, a prompt Text and a TextId.
 */
using System;

[Serializable()]
public class LoadPromptData {
    public int Id;
    public string Text;
    public int TextId;
}
