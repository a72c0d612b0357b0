using System.Collections.Generic;
using System.Linq;
using Xunit;

// The rules the jobs rest on: the wire messages, the account-field encryption, MusicXML reading and
// catalogue grouping, through the scripts' own code.
public class MessageTests
{
    [Fact]
    public void RequestsCarryTheirTypeAndFieldsInOrder()
    {
        string msg = MsgData.RequestMsg_Register("13800000000", "pw", "123456", "dev");
        Assert.StartsWith("RALLALIA|", msg);
        Assert.EndsWith("<EOM>", msg);
        Assert.Equal(MsgType.Request_Register, MsgData.GetMsgType(msg));
        Assert.Equal(new[] { "13800000000", "pw", "123456", "dev" }, Enumerable.Range(2, 4).Select(i => MsgData.GetData(msg, i)));
        Assert.Null(MsgData.GetData(msg, 40));
    }

    [Fact]
    public void ResponsesReadBackAsBoolAndLoginResult()
    {
        Assert.True(MsgData.GetResponseBool(MsgData.ResponseMsg(MsgType.Response_Register, true)));
        Assert.False(MsgData.GetResponseBool(MsgData.ResponseMsg(MsgType.Response_Register, false)));
        Assert.Equal(MsgType.Response_VerifyAccount, MsgData.GetMsgType(MsgData.ResponseMsg(MsgType.Response_VerifyAccount, true)));
        foreach (var r in new[] { LoginResult.Success, LoginResult.NoRegister, LoginResult.IncorrectInfo })
            Assert.Equal(r, MsgData.GetLoginResult(MsgData.ResponseMsg_Login(r)));
        Assert.Equal("0.8", MsgData.GetData(MsgData.ResponseMsg_GetDiscountInfo("0.8"), 2));
    }

    [Fact]
    public void UnreadableMessagesHaveNoType()
    {
        Assert.Equal(MsgType.None, MsgData.GetMsgType(null));
        Assert.Equal(MsgType.None, MsgData.GetMsgType("RALLALIA|x"));
        Assert.Equal(MsgType.None, MsgData.GetMsgType("RALLALIA|abc|def|"));
        Assert.Equal(LoginResult.None, MsgData.GetLoginResult("RALLALIA|104|"));
    }

    [Fact]
    public void AccountFieldsRoundTripThroughTheKey()
    {
        string enc = SecurityManager.MD5Encrypt("13800000000", SecurityManager.c_Pss);
        Assert.Matches("^[0-9A-F]+$", enc);
        Assert.NotEqual(enc, SecurityManager.MD5Encrypt("13800000001", SecurityManager.c_Pss));
        Assert.Equal("13800000000", SecurityManager.MD5Decrypt(enc, SecurityManager.c_Pss));
    }
}

public class MusicXmlTests
{
    private const string c_Score = @"<?xml version=""1.0""?>
<score-partwise><part id=""P1"">
<measure number=""0"">
  <attributes><divisions>480</divisions><key><fifths>-2</fifths></key><time><beats>3</beats><beat-type>4</beat-type></time></attributes>
  <note><pitch><step>G</step><octave>4</octave></pitch><duration>480</duration><voice>1</voice><type>quarter</type><stem>up</stem></note>
</measure>
<measure number=""1"">
  <note><rest/><duration>480</duration><voice>1</voice><type>quarter</type></note>
  <note><pitch><step>C</step><octave>5</octave></pitch><duration>240</duration><voice>1</voice><type>eighth</type><stem>down</stem><beam number=""1"">begin</beam>
    <notations><tied type=""start"" orientation=""over""/><slur number=""1"" type=""start"" placement=""above""/></notations></note>
  <note><chord/><pitch><step>E</step><alter>-1</alter><octave>5</octave></pitch><duration>240</duration><voice>1</voice><type>eighth</type><accidental>flat</accidental></note>
  <note><pitch><step>C</step><octave>5</octave></pitch><duration>120</duration><voice>1</voice><type>16th</type><dot/><beam number=""1"">end</beam><beam number=""2"">backward hook</beam>
    <notations><tied type=""stop""/><tuplet type=""start"" placement=""below""/></notations><time-modification><actual-notes>3</actual-notes></time-modification></note>
  <barline><bar-style>light-heavy</bar-style></barline>
</measure>
</part></score-partwise>";

    [Fact]
    public void BeatsAndFifthsComeFromTheFirstMeasure()
    {
        DynamicNoteManager.GetBeatInfo(c_Score, out int beats, out int beatType);
        Assert.Equal((3, 4), (beats, beatType));
        Assert.Equal(-2, DynamicNoteManager.GetFifthsInfo(c_Score));
    }

    [Fact]
    public void NotesAreReadWithRestChordTieBeamAndTuplet()
    {
        var notes = DynamicNoteManager.GetDataList(c_Score, out int measures);
        Assert.Equal(2, measures);
        Assert.Equal(5, notes.Count);   // the attributes and barline entries are dropped

        var pickup = notes[0];
        Assert.Equal((NoteType.Note, NoteStep.G, (short)4, NoteTimeType.Quarter, (short)0), (pickup.m_NoteType, pickup.m_NoteStep, pickup.m_Octave, pickup.m_NoteTimeType, pickup.m_MeasureIndex));
        Assert.Equal(NoteStemType.Up, pickup.m_StemType);

        var rest = notes[1];
        Assert.Equal((NoteType.Rest, NoteStep.B), (rest.m_NoteType, rest.m_NoteStep));

        var tieStart = notes[2];
        Assert.Equal((NoteTieType.Start, NoteTieOrientation.Over, NoteBeamType.Begin), (tieStart.m_TieType, tieStart.m_TieOrientation, tieStart.m_Beam_1));
        Assert.Equal((1, NoteSlurType.Start, NoteSlurOrientation.Above), (tieStart.m_SlurList[0].m_Number, tieStart.m_SlurList[0].m_Type, tieStart.m_SlurList[0].m_Orientation));

        var chord = notes[3];
        Assert.True(chord.m_IsChord);
        Assert.Equal(tieStart.m_NoteID, chord.m_NoteID);
        Assert.Equal((-1, NoteAccidentalType.Flat), (chord.m_Alter, chord.m_Accidental));

        var last = notes[4];
        Assert.Equal((NoteTimeType.Sixteenth, true, NoteBeamType.End, NoteBeamType.BackwardHook), (last.m_NoteTimeType, last.m_IsDot, last.m_Beam_1, last.m_Beam_2));
        Assert.Equal((TupletType.Start, TupletOrientation.Below, 3, NoteTieType.Stop), (last.m_TupletType, last.m_TupletOrientation, last.m_TupletNum, last.m_TieType));
        Assert.Equal(new ushort[] { 1, 2, 3, 3, 4 }, notes.Select(n => n.m_NoteID));
    }
}

public class CatalogueTests
{
    [Fact]
    public void RecordsAreGroupedByTypeAndEmptyTextKeepsTheOldGroups()
    {
        var dic = new Dictionary<string, List<ListenData>>();
        DataManager.StringToDrawerDataList(@"[{""Type"":""单音"",""ID"":1},{""Type"":""和弦"",""ID"":2},{""Type"":""单音"",""ID"":3}]", dic);
        Assert.Equal(new[] { 1, 3 }, dic["单音"].Select(d => d.ID));
        Assert.Single(dic["和弦"]);
        DataManager.StringToDrawerDataList("", dic);
        Assert.Equal(2, dic.Count);
    }

    [Fact]
    public void TeachingStructureNestsTypeTitleSubIdAndKeepsTheFirstDuplicate()
    {
        var list = new List<TeachingData>
        {
            new TeachingData { Type = "Teaching_1", Title = "A", SubID = "1", ID = 1 },
            new TeachingData { Type = "Teaching_1", Title = "A", SubID = "2", ID = 2 },
            new TeachingData { Type = "Teaching_1", Title = "B", SubID = "1", ID = 3 },
            new TeachingData { Type = "Teaching_2", Title = "A", SubID = "1", ID = 4 },
            new TeachingData { Type = "Teaching_1", Title = "A", SubID = "1", ID = 5 },
        };
        DataManager.CreateDataStruct(list);
        var s = DataManager.s_TeachingDataStructDic;
        Assert.Equal(new[] { "A", "B" }, s["Teaching_1"].Keys);
        Assert.Equal(1, s["Teaching_1"]["A"]["1"].ID);
        Assert.Equal(2, s["Teaching_1"]["A"]["2"].ID);
        Assert.Equal(4, s["Teaching_2"]["A"]["1"].ID);
    }
}
