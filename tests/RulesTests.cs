/*
 * Calls the scripts' static helpers directly, to check rules that no UI path reaches. These cover
 * bad wire messages, MusicXML chords, flats and backward hooks, and how the catalogues treat empty
 * input and duplicate entries. No App is started.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

// The rules the jobs rest on, where no job's path reaches them: unreadable wire messages, MusicXML
// chords, flats and hooks, and the catalogues' empty and duplicate branches, through the scripts' own code.
public class RulesTests
{
    [Fact]
    public void UnreadableMessagesAndFieldsOutOfRangeReadAsNothing()
    {
        // Field 40 lies beyond the fields of a register request, so GetData returns null.
        Assert.Null(MsgData.GetData(MsgData.RequestMsg_Register("13800000000", "pw", "123456", "dev"), 40));
        // A null message reads as MsgType.None.
        Assert.Equal(MsgType.None, MsgData.GetMsgType(null));
        Assert.Equal(MsgType.None, MsgData.GetMsgType("RALLALIA|x"));
        // A message with the right prefix but a non-numeric type field also reads as None.
        Assert.Equal(MsgType.None, MsgData.GetMsgType("RALLALIA|abc|def|"));
        // A login reply whose result field is empty reads as LoginResult.None.
        Assert.Equal(LoginResult.None, MsgData.GetLoginResult("RALLALIA|104|"));
    }

    [Fact]
    public void ChordFlatAndBackwardHookAreRead()
    {
        // One measure in 2/4 with 480 divisions: a C5 eighth, a chorded E-flat eighth and a C5
        // sixteenth. The second beam level of the sixteenth is a backward hook.
        const string score = @"<?xml version=""1.0""?>
<score-partwise><part id=""P1""><measure number=""1"">
  <attributes><divisions>480</divisions><time><beats>2</beats><beat-type>4</beat-type></time></attributes>
  <note><pitch><step>C</step><octave>5</octave></pitch><duration>240</duration><voice>1</voice><type>eighth</type><beam number=""1"">begin</beam></note>
  <note><chord/><pitch><step>E</step><alter>-1</alter><octave>5</octave></pitch><duration>240</duration><voice>1</voice><type>eighth</type><accidental>flat</accidental></note>
  <note><pitch><step>C</step><octave>5</octave></pitch><duration>120</duration><voice>1</voice><type>16th</type><beam number=""1"">end</beam><beam number=""2"">backward hook</beam></note>
</measure></part></score-partwise>";
        var notes = DynamicNoteManager.GetDataList(score, out _);
        Assert.True(notes[1].m_IsChord);
        // The chorded note shares the ID of the note it stacks on, so the IDs run 1, 1, 2.
        Assert.Equal(new ushort[] { 1, 1, 2 }, notes.Select(n => n.m_NoteID));
        // The alter of -1 and the accidental element both come out as a flat.
        Assert.Equal((-1, NoteAccidentalType.Flat), (notes[1].m_Alter, notes[1].m_Accidental));
        Assert.Equal(NoteBeamType.BackwardHook, notes[2].m_Beam_2);
    }

    [Fact]
    public void EmptyCatalogueKeepsTheGroupsAndADuplicateKeepsTheFirst()
    {
        var dic = new Dictionary<string, List<ListenData>>();
        DataManager.StringToDrawerDataList(@"[{""Type"":""单音"",""ID"":1},{""Type"":""和弦"",""ID"":2}]", dic);
        // An empty catalogue string leaves the existing groups in place.
        DataManager.StringToDrawerDataList("", dic);
        Assert.Equal(2, dic.Count);

        DataManager.CreateDataStruct(new List<TeachingData>
        {
            new TeachingData { Type = "Teaching_1", Title = "A", SubID = "1", ID = 1 },
            new TeachingData { Type = "Teaching_1", Title = "A", SubID = "1", ID = 5 },
        });
        // When two entries share the same type, title and sub-ID, the first one added (ID 1) is
        // kept.
        Assert.Equal(1, DataManager.s_TeachingDataStructDic["Teaching_1"]["A"]["1"].ID);
    }
}
