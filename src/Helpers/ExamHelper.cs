/*
 * Reads and writes exam data, and builds question sets for new exams, over a SQLite connection
 * that joins two databases, db1 and db2. db1 holds blueprints, exams, packages and
 * exam_questions_master, the record of each question served and whether it was answered correctly.
 * db2 holds chapters and questions and goes with the name passed to
 * GetMergeDBConnectionForSelectedDB, usually a subject or package id plus ".sqlite". Each data
 * method opens its own connection, runs its statements and closes it. SetQuestionsTopicWise
 * spreads a total over topics with TargetQcountDistribution, then fills each topic from
 * never-served questions, least-served ones or a plain random draw. getRandomQuestionList and
 * SelectUsedQuestions turn the chosen questions into exam_questions_master rows, and
 * GetQuestionListByBlueprint and IsValidTargetNoOfQuestions serve the blueprint and
 * manual-selection paths.
 */
using Velvetec.DBModels;
using Velvetec.Views;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Velvetec.Helpers
{
    public class ExamHelper
    {
        /// <summary>
        /// Holds only the connection of the call in progress: each querying method assigns a fresh
        /// merged connection here and closes it before returning, so no connection stays open
        /// between calls and nested helper calls run one after another instead of sharing one.
        /// </summary>
        private SQLite.Net.SQLiteConnection mergedDBConn;

        public ExamHelper()
        {
        }

        public List<blueprint_master> GetBluePrintList(string pkgids)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            // Blueprints are limited to the given package and to the user whose id is stored in
            // the shared property "id"; int.Parse throws if that value is missing or not a number.
            // The package id is bound as a parameter while the user id is written into the SQL
            // text.
            var BpList = mergedDBConn.Query<blueprint_master>("select * from db1.blueprint_master where pkg_id = ? and user_id = " + int.Parse(SharedPref.LoadApplicationProperty<string>("id")) + ";", pkgids);
            mergedDBConn.Close();
            return BpList;
        }

        public List<exam_questions_master> GetSubjectId(int topicId)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            // Only pkg_id is selected, so every other field of the returned rows keeps its
            // default; there is one row per history row of the topic, so the same pkg_id can
            // repeat.
            var item = mergedDBConn.Query<exam_questions_master>("select pkg_id from db1.exam_questions_master where topic_id = " + topicId + ";");
            mergedDBConn.Close();
            return item;
        }

        /*All Topics List For Blueprint*/
        public List<chapter_master> GetChapterList(string DbName)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(DbName);
            // Chapters come back in orderNo sequence from the db2 file named by DbName.
            var item = mergedDBConn.Query<chapter_master>("SELECT * FROM db2.chapter_master ORDER BY orderNo ASC");
            mergedDBConn.Close();
            return item;
        }
        public List<question_master> GetTopicList(string DbName, int ChapterId)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(DbName);
            // DISTINCT over the five listed columns yields one row per topic and language in the
            // chapter; the other question_master fields stay at their defaults.
            var item = mergedDBConn.Query<question_master>("SELECT DISTINCT topic,topicId,chapterId,subjectId,language FROM db2.question_master" + " where chapterId = " + ChapterId);
            mergedDBConn.Close();
            return item;
        }


        public List<blueprint_detail_master> GetBlueprintDetailList(string DbName, int BpId)
        {
            // Although a db2 name is passed, the detail rows are read from db1, keyed by the
            // blueprint id.
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(DbName);
            var item = mergedDBConn.Query<blueprint_detail_master>("SELECT * FROM db1.blueprint_detail_master" + " where bp_id = " + BpId);
            mergedDBConn.Close();
            return item;
        }

        public List<question_master> GetQuestionListForBlueprint(string DbName, int SubjectId, int ChapterId, string Qtypes, int levelid)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(DbName);
            var item = new List<question_master>();
            // A levelid of 0 means any level; otherwise only questions of that level are kept. In
            // both cases question_type must equal Qtypes and also start with O, so a Qtypes that
            // does not start with O matches nothing.
            if (levelid == 0)
            {
                item = mergedDBConn.Query<question_master>("SELECT * FROM db2.question_master" +
                           " where chapterId = " + ChapterId + " and question_type = ? AND question_type LIKE 'O%'", Qtypes);
            }
            else
            {
                item = mergedDBConn.Query<question_master>("SELECT * FROM db2.question_master" +
                           " where chapterId = " + ChapterId + " AND  level = " + levelid + " and question_type = ? AND question_type LIKE 'O%'", Qtypes);
            }
            mergedDBConn.Close();
            return item;
        }

        public List<question_master> GetQuestionsTypeforSelectedTopics(string DbName, int SubjectId, int ChapterId, int topicId)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(DbName);
            // Returns one row per distinct O-prefixed question type in the topic, with only
            // question_type filled.
            var item = mergedDBConn.Query<question_master>("select DISTINCT question_type from db2.question_master" +
                                         " where topicId = " + topicId + " AND question_type LIKE 'O%'");
            mergedDBConn.Close();
            return item;
        }

        public void AddExamDetail(exam_master exam)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            mergedDBConn.Insert(exam);
            mergedDBConn.Close();
        }
        public void UpdateExamDetail(exam_master exam)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            // Update picks the row to change by the primary key of exam.
            mergedDBConn.Update(exam);
            mergedDBConn.Close();
        }

        public void AddExamQuestionsDetail(exam_questions_master exam)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            mergedDBConn.Insert(exam);
            mergedDBConn.Close();
        }

        public void UpdateExamQuestionDetail(exam_questions_master exam)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            mergedDBConn.Update(exam);
            mergedDBConn.Close();
        }

        public int GetExamId(exam_master exam)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            mergedDBConn.Insert(exam);
            // last_insert_rowid() is read on the same connection right after the insert and before
            // Close, since SQLite tracks the last inserted row per connection; the long result is
            // narrowed to int.
            int examId = (int)mergedDBConn.CreateCommand("select last_insert_rowid()").ExecuteScalar<long>();
            mergedDBConn.Close();
            return examId;
        }

        /// <summary>
        /// Fetching exam questions
        /// </summary>
        /// <param name="DbName"></param>
        /// <param name="bpId"></param>
        /// <returns></returns>
        public List<question_master> GetExamPaperDetail(string DbName, int bpId)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(DbName);
            // Joins each exam_master row of the blueprint to its question by question_id; the
            // result is mapped onto question_master, so only selected columns whose names match
            // its properties are filled.
            var item = mergedDBConn.Query<question_master>("select db1.exam_master.*, db2.question_master.question_id, db2.question_master.question_name, db2.question_master.option_1, db2.question_master.option_2, db2.question_master.option_3, db2.question_master.option_4, db2.question_master.question_solution from db1.exam_master inner join db2.question_master on db2.question_master.question_id = db1.exam_master.question_id where db1.exam_master.bp_id = " + bpId + ";");
            mergedDBConn.Close();
            return item;
        }

        public List<question_master> GetQuestionListForManualSelection(string DbName, int topicId, int ChapterId, int leveid)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(DbName);
            var item = new List<question_master>();
            // A levelid of 0 returns every O-prefixed question of the topic; any other value keeps
            // only that level. The result feeds both the random draw in
            // GetQuestionListByManualSelection and the availability count in
            // IsValidTargetNoOfQuestions.
            if (leveid == 0)
            {
                item = mergedDBConn.Query<question_master>("SELECT * FROM db2.question_master" +
                           " where topicid = " + topicId + " AND question_type LIKE 'O%'");
            }
            else
            {
                item = mergedDBConn.Query<question_master>("SELECT * FROM db2.question_master" +
                           " where topicid = " + topicId + " and level = " + leveid + " AND question_type LIKE 'O%'");
            }
            mergedDBConn.Close();
            return item;
        }

        /*Fetch Wrong Question*/
        public List<question_master> GetWrongQuestionsList(string DbName, int topicId, int ChapterId, int pkgId, int leveid)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(DbName);
            var item = new List<question_master>();
            // Picks questions recorded with is_correct = 0 for the topic; GROUP BY question_id
            // makes a question answered wrongly in several exams appear once. When levelid is not
            // 0, the level filter applies to the question's level in db2.
            if (leveid == 0)
            {
                item = mergedDBConn.Query<question_master>("select db2.question_master.question,db2.question_master._id,db2.question_master.question_type,db2.question_master.answer,db2.question_master.description,db2.question_master.option1,db2.question_master.option2,db2.question_master.option3,db2.question_master.option4,db2.question_master.language,db2.question_master.chapter_name,db2.question_master.subjectId,db2.question_master.chapterId,db2.question_master.topicId from db1.exam_questions_master inner join db2.question_master on db2.question_master._id = db1.exam_questions_master.question_id where db1.exam_questions_master.is_correct = 0 and db1.exam_questions_master.topic_id = " + topicId + " group by db1.exam_questions_master.question_id;");
            }
            else
            {
                item = mergedDBConn.Query<question_master>("select db2.question_master.question,db2.question_master._id,db2.question_master.question_type,db2.question_master.answer,db2.question_master.description,db2.question_master.option1,db2.question_master.option2,db2.question_master.option3,db2.question_master.option4,db2.question_master.language,db2.question_master.chapter_name,db2.question_master.subjectId,db2.question_master.chapterId,db2.question_master.topicId from db1.exam_questions_master inner join db2.question_master on db2.question_master._id = db1.exam_questions_master.question_id where db1.exam_questions_master.is_correct = 0 and db2.question_master.level = " + leveid + " and db1.exam_questions_master.topic_id = " + topicId + " group by db1.exam_questions_master.question_id;");
            }
            mergedDBConn.Close();
            return item;
        }

        /*Questions list from middle exam no need to insert common questions with left over*/
        public List<exam_questions_master> GetQuestionsOfTopic(int topicId, int levelid)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            var item = new List<exam_questions_master>();
            // The history rows for a topic; SetQuestionsTopicWise only checks whether any exist.
            // Here the level filter applies to the level stored on the history row in db1.
            if (levelid == 0)
            {
                item = mergedDBConn.Query<exam_questions_master>("select * from db1.exam_questions_master where topic_id = " + topicId + "");
            }
            else
            {
                item = mergedDBConn.Query<exam_questions_master>("select * from db1.exam_questions_master where topic_id = " + topicId + " and level = " + levelid);
            }
            mergedDBConn.Close();
            return item;
        }

        /// <summary>
        /// Get UnUsed Questions	
        /// </summary>
        /// <param name="topicId"></param>
        /// <returns></returns>
        public List<question_master> GetNotUsedQuestions(string dbname, int topicId, int levelid)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(dbname);
            var item = new List<question_master>();
            // Returns O-prefixed questions of the topic whose _id never appears in the topic's
            // history. The outer query has no level filter; a non-zero levelid only narrows which
            // history rows exclude a question.
            if (levelid == 0)
            {
                item = mergedDBConn.Query<question_master>("select * from db2.question_master where topicId = " + topicId + " AND question_type LIKE 'O%' AND _id not in (SELECT question_id FROM db1.exam_questions_master where topic_id = " + topicId + ")");
            }
            else
            {
                item = mergedDBConn.Query<question_master>("select * from db2.question_master where topicId = " + topicId + " AND question_type LIKE 'O%' AND _id not in (SELECT question_id FROM db1.exam_questions_master where topic_id = " + topicId + " and level = " + levelid + ")");
            }
            mergedDBConn.Close();
            return item;
        }

        public List<question_master> GetQCountOfSelectedChapter(string dbname, int chpterId, string qtype)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(dbname);
            // Returns whole rows for the chapter whose type equals qtype and starts with O, which
            // callers can count.
            var item = mergedDBConn.Query<question_master>("select * from db2.question_master where chapterId = " + chpterId + " AND question_type LIKE 'O%' AND question_type = ?", qtype);
            mergedDBConn.Close();
            return item;
        }

        /// <summary>
        /// Get already Used Questions in Order
        /// </summary>
        /// <param name="topicId"></param>
        /// <returns></returns>
        public List<question_master> GetUsedQuestions(string dbname, int topicId, int levelid)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(dbname);
            var item = new List<question_master>();
            // Groups the topic's history by question and sorts by how often each was served,
            // fewest first: a question served once comes before one served three times. Only the
            // five selected columns are filled.
            if (levelid == 0)
            {
                item = mergedDBConn.Query<question_master>("SELECT db2.question_master._id,db2.question_master.topicId,db2.question_master.question_type,db2.question_master.answer,db2.question_master.description FROM db1.exam_questions_master INNER JOIN db2.question_master on db2.question_master._id = db1.exam_questions_master.question_id where db1.exam_questions_master.topic_id = "+topicId+" GROUP BY db1.exam_questions_master.question_id  ORDER BY COUNT(*) asc");
            }
            else
            {
                item = mergedDBConn.Query<question_master>("SELECT db2.question_master._id,db2.question_master.topicId,db2.question_master.question_type,db2.question_master.answer,db2.question_master.description FROM db1.exam_questions_master INNER JOIN db2.question_master on db2.question_master._id = db1.exam_questions_master.question_id where db1.exam_questions_master.topic_id = "+topicId+" and db2.question_master.level = "+levelid+" GROUP BY db1.exam_questions_master.question_id  ORDER BY COUNT(*) asc");
            }
            mergedDBConn.Close();
            return item;
        }

        public List<Models.ExamBlueprintModel> TargetQcountDistribution(int _targetQuestionsCount, List<Models.ExamBlueprintModel> ExamBp)
        {
            int extraQuestions = 0;
            int x = 0;

            // Splits the target evenly: 10 questions over 3 topics gives x = 3 and extraQuestions
            // = 1. An empty ExamBp throws DivideByZeroException here. The target_questions values
            // are changed in place and the same list is returned.
            x = _targetQuestionsCount / ExamBp.Count;
            extraQuestions = _targetQuestionsCount % ExamBp.Count;

            bool isFoundTarget = false;
            int foundCounter = 0;
            // Each pass gives x more to every topic not yet full, then spreads the leftover over
            // topics still below their totals, until nothing is left. With a target of 10 and
            // totals 2, 5 and 10, all starting at 0: pass one caps the first at 2 and carries 1
            // over, so extra becomes 2, and the others get 3; then x = 2 / 2 = 1, and pass two
            // raises them to 4, giving 2 + 4 + 4 = 10.
            while (extraQuestions != 0 || x != 0)
            {
                int extraTopics = 0;
                for (int i = 0; i < ExamBp.Count; i++)
                {
                    if (ExamBp[i].target_questions != ExamBp[i].total_questions_of_topic)
                    {
                        // x falls to 0 when the leftover is smaller than the number of open
                        // topics; the loop then hands one question each to the next foundCounter
                        // open topics. For a target of 7 over two topics with totals of 10, the
                        // first pass gives 3 and 3, and the second gives the one remaining
                        // question to the first topic, ending at 4 and 3.
                        if (x == 0)
                        {
                            isFoundTarget = true;
                            x = 1;
                            foundCounter = extraQuestions;
                            extraQuestions = 0;
                        }

                        // If a topic would go past its total, it is capped and the overflow goes
                        // back into extraQuestions. With a target of 1, a total of 2 and x = 3,
                        // the target becomes 2 and 2 are carried over. During one-at-a-time handout
                        // a full topic is just skipped.
                        if ((x + ExamBp[i].target_questions) > ExamBp[i].total_questions_of_topic)
                        {
                            if (!isFoundTarget)
                            {
                                extraQuestions = extraQuestions + (x + ExamBp[i].target_questions - ExamBp[i].total_questions_of_topic);
                                ExamBp[i].target_questions = ExamBp[i].total_questions_of_topic;
                            }
                        }
                        else
                        {
                            ExamBp[i].target_questions = ExamBp[i].target_questions + x;
                            if (isFoundTarget)
                            {
                                foundCounter--;
                                // Once the last remaining question is handed out the pass stops;
                                // extraQuestions is 0 by then, so whatever extraTopics holds, x
                                // and extraQuestions both become 0 and the outer loop ends.
                                if (foundCounter == 0)
                                {
                                    break;
                                }
                            }
                            if (ExamBp[i].target_questions != ExamBp[i].total_questions_of_topic)
                            {
                                extraTopics++;
                            }
                        }
                    }
                }
                // The leftover is spread only over topics that took x and still have room; if none
                // remain, x and extraQuestions are zeroed and the loop ends.
                if (extraTopics > 0)
                {
                    x = extraQuestions / extraTopics;
                    extraQuestions = extraQuestions % extraTopics;
                }
                else
                {
                    x = 0;
                    extraQuestions = 0;
                }
            }
            return ExamBp;
        }

        public List<exam_questions_master> SetQuestionsTopicWise(int _targetQuestionsCount, List<Models.ExamBlueprintModel> ExamBp, int levelid)
        {
            List<exam_questions_master> examQuesLists = new List<exam_questions_master>();
            List<exam_questions_master> getQuesLists = new List<exam_questions_master>();

            // Targets are set first so that each topic's target_questions is final before its
            // questions are drawn.
            ExamBp = TargetQcountDistribution(_targetQuestionsCount, ExamBp);
            for (int i = 0; i < ExamBp.Count; i++)
            {
                // A topic with any served history is filled from never-served questions first and
                // then from the least-served ones; a topic never served before gets a random draw
                // from all its O-prefixed questions.
                if (GetQuestionsOfTopic(ExamBp[i].topic_id, levelid).Count > 0)
                {
                    // pkg_id is parsed as int and used both as the subject file name and as the
                    // pkg_id stored on each new row.
                    getQuesLists.AddRange(SelectUnUsedQuestions(ExamBp[i].topic_id, int.Parse(ExamBp[i].pkg_id), ExamBp[i].target_questions, levelid));
                }
                else
                {
                    getQuesLists.AddRange(GetQuestionListByManualSelection(ExamBp[i], ExamBp[i].target_questions, levelid));
                }
            }
            examQuesLists.AddRange(getQuesLists);
            return examQuesLists;
        }

        /// <summary>
        /// Select UnUsed Questions Randomly if targetQcount greater than UnUsed Questions get UnUsed Questions and get used Question in order
        /// </summary>
        /// <param name="topicId"></param>
        /// <param name="targetQcount"></param>
        /// <returns></returns>
        public List<exam_questions_master> SelectUnUsedQuestions(int topicId, int subjectId, int targetQcount, int levelid)
        {
            List<exam_questions_master> getQuesLists = new List<exam_questions_master>();
            // The subject id doubles as the db2 file name, so 4 opens "4.sqlite".
            List<question_master> Qlists = GetNotUsedQuestions($"{subjectId}.sqlite", topicId, levelid);
            int extraUnUsedQuestions = 0;
            int lostQcount = 0;
            // With a target of 5 and 3 unused questions, all 3 are taken in random order and the
            // other 2 come from SelectUsedQuestions; with 8 unused, 5 of them are drawn at random.
            if (Qlists.Count < targetQcount)
            {
                extraUnUsedQuestions = Qlists.Count;
                lostQcount = (targetQcount - Qlists.Count);
            }
            if (Qlists.Count >= targetQcount)
            {
                getQuesLists = getRandomQuestionList(Qlists, targetQcount, subjectId, 0);
            }
            else
            {
                getQuesLists.AddRange(getRandomQuestionList(Qlists, extraUnUsedQuestions, subjectId, 0));
                getQuesLists.AddRange(SelectUsedQuestions(topicId, subjectId, lostQcount, levelid));
            }
            return getQuesLists;
        }

        public List<exam_questions_master> SelectUsedQuestions(int topicId, int subjectId, int targetQcount, int levelid)
        {
            List<exam_questions_master> getQuesLists = new List<exam_questions_master>();
            List<question_master> Qlists = new List<question_master>();
            // The least-served questions are taken first because GetUsedQuestions sorts by serve
            // count. This needs at least targetQcount history rows, since indexing past the end of
            // Qlists throws ArgumentOutOfRangeException.
            Qlists = GetUsedQuestions($"{subjectId}.sqlite", topicId, levelid);
            for (int i = 0; i < targetQcount; i++)
            {
                // marks is parsed from question_type starting at its third character, and
                // right_ans from answer, both with int.Parse, so both must hold digits there;
                // getmarks starts at 0.
                exam_questions_master eMaster = new exam_questions_master{ question_id = Qlists[i]._id, pkg_id = subjectId, topic_id = Qlists[i].topicId, marks = int.Parse(Qlists[i].question_type.Substring(2)), right_ans = int.Parse(Qlists[i].answer), description= Qlists[i].description, getmarks = 0};
                getQuesLists.Add(eMaster);
            }
            return getQuesLists;
        }

        public List<exam_questions_master> GetQuestionListByManualSelection(Models.ExamBlueprintModel examBpobj, int targetQuestions, int levelid)
        {
            List<question_master> GetQuesByManualSelection = new List<question_master>();
            List<exam_questions_master> examQuesLists = new List<exam_questions_master>();

            // These data calls go through App.ExamDAUtil instead of this instance; pkg_id, a
            // string, names the subject file and is parsed for the pkg_id of the new rows.
            GetQuesByManualSelection = App.ExamDAUtil.GetQuestionListForManualSelection(examBpobj.pkg_id + ".sqlite", examBpobj.topic_id, examBpobj.chapter_id, levelid);
            List<exam_questions_master> getQuesLists = App.ExamDAUtil.getRandomQuestionList(GetQuesByManualSelection, targetQuestions, int.Parse(examBpobj.pkg_id), 2);

            examQuesLists.AddRange(getQuesLists);
            return examQuesLists;
        }

        /*Processes*/
        /*validation function for selected number of questions*/

        public int IsValidTargetNoOfQuestions(int _targetedQuestionCount, List<blueprint_detail_master> BpDetail, System.Collections.Generic.Dictionary<string, System.Collections.ObjectModel.ObservableCollection<Models.PESelectQueGroupModel>> _allSelectedTopics, System.Collections.ObjectModel.ObservableCollection<Models.SelectionFromListModel> selectedSubjectList, int iswrongQList, int levelid)
        {
            List<question_master> QuestionList = new List<question_master>();
            int qcount = 0;
            var tbpCount = _targetedQuestionCount;
            // A positive target means a manual selection is checked by summing the available
            // questions of every selected topic. Otherwise the blueprint rows are checked, and the
            // requested total becomes their summed total_question.
            if (_targetedQuestionCount > 0)
            {
                for (int i = 0; i < selectedSubjectList.Count; i++)
                {
                    foreach (Models.PESelectQueGroupModel PESGroup in _allSelectedTopics[selectedSubjectList[i].Id])
                    {
                        // Only selected topics inside groups that are selected or partly selected
                        // are counted; the dictionary is indexed by each subject's Id, which must
                        // be present as a key.
                        if(PESGroup.IsSelected || PESGroup.isPartialPresent)
                        foreach (Models.PESelectQueItemModel PESItem in PESGroup)
                            {
                                if (PESItem.IsSelected)
                                {
                                    // iswrongQList of 1 counts only questions answered wrongly
                                    // before; any other value counts all O-prefixed questions of
                                    // the topic.
                                    if (iswrongQList == 1)
                                    {
                                        QuestionList = App.ExamDAUtil.GetWrongQuestionsList(selectedSubjectList[i].Id + ".sqlite", PESItem.TopicMasterObj.topicId, PESItem.TopicMasterObj.chapterId,int.Parse(selectedSubjectList[i].Id), levelid);
                                        qcount += QuestionList.Count;
                                    }
                                    else
                                    {
                                        QuestionList = App.ExamDAUtil.GetQuestionListForManualSelection(selectedSubjectList[i].Id + ".sqlite", PESItem.TopicMasterObj.topicId, PESItem.TopicMasterObj.chapterId, levelid);
                                        qcount += QuestionList.Count;
                                    }
                                }
                            }
                    }
                }
            }
            else
            {
                for (int i = 0; i < BpDetail.Count; i++)
                {
                    QuestionList = App.ExamDAUtil.GetQuestionListForBlueprint(BpDetail[i].subject_id + ".sqlite", BpDetail[i].subject_id, BpDetail[i].chapter_id, BpDetail[i].question_type, levelid);
                    qcount += QuestionList.Count;
                    // tbpCount starts from the non-positive target, so with a target of 0 and rows
                    // asking for 5 and 10 questions it ends at 15.
                    tbpCount += BpDetail[i].total_question;
                }
            }
            // Returns the available count when the request is larger, and 1 when enough exist:
            // asking for 20 with 12 available returns 12, and asking for 20 with 30 available
            // returns 1. With nothing available and a positive request it returns 0.
            if (tbpCount > qcount)
            {
                return qcount;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Returns null as soon as any blueprint row has no matching questions, and records that
        /// row's subject in PEExamPage.SubIdForQuesNotFound for the caller. If every row matches,
        /// each row gets a random draw of total_question questions, or all of its own if it has fewer.
        /// </summary>
        public List<exam_questions_master> GetQuestionListByBlueprint(List<blueprint_detail_master> BpDetail, int levelid)
        {
            List<question_master> GetQuesByBluePrint = new List<question_master>();
            List<exam_questions_master> examQuesLists = new List<exam_questions_master>();

            int qcount = 0;
            // The first pass only checks that every row has at least one matching question; qcount
            // is summed, but the questions are fetched again in the second pass.
            for (int i = 0; i < BpDetail.Count; i++)
            {
                GetQuesByBluePrint = App.ExamDAUtil.GetQuestionListForBlueprint(BpDetail[i].subject_id + ".sqlite",
                                                BpDetail[i].subject_id, BpDetail[i].chapter_id, BpDetail[i].question_type, levelid);
                if (GetQuesByBluePrint.Count != 0)
                {
                    qcount += GetQuesByBluePrint.Count;
                }
                else
                {
                    PEExamPage.SubIdForQuesNotFound = BpDetail[i].subject_id.ToString();
                    return null;
                }
            }
            // After the first loop this holds the last row's questions, which are non-empty
            // whenever BpDetail has rows; with no rows it is the initial empty list, and an empty
            // result is returned.
            if (GetQuesByBluePrint.Count != 0)
            {
                for (int i = 0; i < BpDetail.Count; i++)
                {
                    GetQuesByBluePrint = App.ExamDAUtil.GetQuestionListForBlueprint(BpDetail[i].subject_id + ".sqlite",
                                                        BpDetail[i].subject_id, BpDetail[i].chapter_id, BpDetail[i].question_type, levelid);
                    List<exam_questions_master> getQuesLists = new List<exam_questions_master>();
                    // The marks argument is taken from the row's question_type starting at its
                    // third character, while each question's own marks are still read from its
                    // question_type inside getRandomQuestionList.
                    getQuesLists = getRandomQuestionList(GetQuesByBluePrint, BpDetail[i].total_question, BpDetail[i].subject_id, int.Parse(BpDetail[i].question_type.Substring(2)));
                    examQuesLists.AddRange(getQuesLists);
                }
            }
            else
            {
                return examQuesLists;
            }
            return examQuesLists;
        }

        /// <summary>
        /// get Random Questions after selecting Questions.
        /// </summary>
        /// <param name="QList"></param>
        /// <param name="totalQCount"></param>
        /// <returns></returns>
        public List<exam_questions_master> getRandomQuestionList(List<question_master> QList, int totalQCount, int subjectId, int _marks)
        {
            List<int> qIdLists = new List<int>();
            List<exam_questions_master> examQuesLists = new List<exam_questions_master>();
            Random random = new Random();
            int x = 0;
            // A list shorter than the count gives all of its questions.
            while (x < totalQCount && x < QList.Count)
            {
                // Draws an index at random and skips ids already picked, so the result has no
                // repeats and comes in random order. The loop ends once totalQCount or QList.Count
                // questions are taken, which assumes the _id values in QList are distinct.
                int i = random.Next(QList.Count);
                question_master qMaster = QList[i];
                int qid = qMaster._id;
                if (!qIdLists.Contains(qid))
                {
                    qIdLists.Add(qid);
                    // An empty question_type gives 0 marks and an empty answer gives right_ans 0;
                    // otherwise both are parsed as numbers, with marks taken from question_type
                    // starting at its third character.
                    exam_questions_master examQues = new exam_questions_master { question_id = qMaster._id, pkg_id = subjectId, topic_id = qMaster.topicId, marks = qMaster.question_type.Length > 0 ? int.Parse(qMaster.question_type.Substring(2)) : 0, getmarks = 0, right_ans = qMaster.answer.Equals("") ? 0 : Convert.ToInt32(qMaster.answer),
                        description = qMaster.description };
                    examQuesLists.Add(examQues);
                    x++;
                }
            }
            return examQuesLists;
        }

        /*getexamsubjectid*/
        public List<exam_master> GetSubjectIdsFromExamId(int examId)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            // Returns every exam_master row of the exam; GetExamQuesDetail reads the subject list
            // from the first one.
            var listids = mergedDBConn.Query<exam_master>("SELECT * FROM db1.exam_master where exam_id = " + examId);
            mergedDBConn.Close();
            return listids;
        }

        /// <summary>
        /// Method to get the exam detail
        /// </summary>
        /// <param name="examId"></param>
        /// <returns></returns>
        public List<ExamQuestionMasterModel> GetExamQuesDetail(int examId, int levelId)
        {
            List<ExamQuestionMasterModel> emMasterList = new List<ExamQuestionMasterModel>();

            List<exam_master> SubjectIdsFromExamId = GetSubjectIdsFromExamId(examId);
            if (SubjectIdsFromExamId.Count > 0)
            {
                // subject_id holds comma-separated package ids; for "3,7" the loop opens
                // "3.sqlite" and then "7.sqlite". For each it reads only the exam's history rows
                // with that pkg_id, so every question is joined against its own subject's question
                // table.
                string[] idLists = SubjectIdsFromExamId[0].subject_id.Split(',');

                for (int i = 0; i < idLists.Length; i++)
                {
                    string dbName = idLists[i] + ".sqlite";
                    mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(dbName);
                    // The exam id is written into the SQL text and the package id is bound as a
                    // parameter; rows are appended subject by subject in list order.
                    var listitem = mergedDBConn.Query<ExamQuestionMasterModel>($"SELECT db1.exam_questions_master._id, db1.exam_questions_master.exam_id, db1.exam_questions_master.question_id, db1.exam_questions_master.pkg_id, db1.exam_questions_master.marks, db1.exam_questions_master.right_ans, db1.exam_questions_master.description, db2.question_master.question, db2.question_master.answer, db2.question_master.option1, db2.question_master.option2, db2.question_master.option3, db2.question_master.option4,db1.exam_questions_master.topic_id FROM db1.exam_questions_master inner join db2.question_master on db1.exam_questions_master.question_id = db2.question_master._id where db1.exam_questions_master.exam_id = {examId} and db1.exam_questions_master.pkg_id = ? ", idLists[i]);
                    mergedDBConn.Close();
                    emMasterList.AddRange(listitem);
                }
            }
            return emMasterList;
        }

        public string FetchSubjectName(int subjectId)
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            // ExecuteScalar gives the pkg_name from the first matching package row.
            string pkgName = mergedDBConn.CreateCommand("select pkg_name from db1.package_master where pkg_id = '"+subjectId+"'").ExecuteScalar<string>();
            mergedDBConn.Close();
            return pkgName;
        }

        public List<exam_master> FetchExamsResultList(string fromDate, string toDate)
        {
            int userId = int.Parse(SharedPref.LoadApplicationProperty<string>("id"));
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            // Keeps only the current user's non-practice exams whose exam_date lies between the
            // two values, both ends included, newest first; only exam_id, marks and
            // total_marks_got are filled.
            var examList = mergedDBConn.Query<exam_master>("select exam_id,marks,total_marks_got from db1.exam_master where ispractice = 0 AND user_id = " + userId + " AND exam_date BETWEEN ? AND ? order by exam_date desc", fromDate, toDate);
            mergedDBConn.Close();
            return examList;
        }

        public List<exam_master> FetchLast10ExamList()
        {
            int userId = int.Parse(SharedPref.LoadApplicationProperty<string>("id"));
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            // LIMIT 0,10 means no offset and at most 10 rows, so this returns the user's ten most
            // recent non-practice exams, or fewer.
            var examList = mergedDBConn.Query<exam_master>("select * from db1.exam_master where ispractice=0 AND user_id = "+userId+" order by exam_date desc limit 0,10");
            mergedDBConn.Close();
            return examList;
        }

    }
}
