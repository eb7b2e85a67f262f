using UnityEngine;

/// <summary>
/// Minimal forward-only tag scanner: no attributes, comments or escapes are understood.
/// </summary>
public class TinyXmlReader {
  private string xmlString = string.Empty;
  private int idx;
  public bool isOpeningTag;
  public string tagName = string.Empty;
  public string content = string.Empty;

  public TinyXmlReader(string newXmlString) {
    xmlString = newXmlString;
  }

  private int IndexOf(char _c, int _i) {
    for (int i = _i; i < xmlString.Length; i ++) {
      if (xmlString[i] == _c) {
        return i;
      }
    }
    return -1;
  }

  // Returns true if the "read" worked
  public bool Read() {
    // idx stays -1 once the end is reached, so later calls keep returning false.
    if (idx > -1) {
      idx = xmlString.IndexOf("<", idx);
    }
    if (idx == -1) {
      // yup, this usually means we're done
      return false;
    }
    idx ++;
    
    int closeIdx = IndexOf('>', idx);
    int firstSpaceIndex = IndexOf(' ', idx);
    // The tag name ends at the first space or at '>', whichever comes first.
    if (firstSpaceIndex == -1 || closeIdx < firstSpaceIndex) {
      firstSpaceIndex = closeIdx;
    }
    if (closeIdx == -1) {
      // uhh? Should there be a ">" for every "<"?
      return false;
    }
    
    tagName = xmlString.Substring(idx, firstSpaceIndex-idx);
    idx = closeIdx;
      
    // now, is this this an opening tag?
    if (tagName.StartsWith("/")) {
      isOpeningTag = false;
      tagName = tagName.Remove(0, 1);
    } else {
      isOpeningTag = true;
    }

    if (isOpeningTag) {
      // skip to the closing tag:
      int contentsEndIdx = xmlString.IndexOf("</"+tagName, idx);
      if (contentsEndIdx == -1) {
        // that's weird..
        return false;
      }
      content = xmlString.Substring(idx + 1, contentsEndIdx - idx - 1);
      content = content.Trim();
    }
    
    return true;
  }

  // returns false if the tag matches endingTag (the read goes past the specified endingTag)
  public bool Read(string endingTag) {
    bool retVal = Read();
    // Returns false on the closing tag of endingTag, ending a loop over its children.
    if (this.tagName == endingTag && !isOpeningTag) {
      retVal = false;
    }
    return retVal;
  }
}
