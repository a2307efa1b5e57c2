/*
 * Builds the request bodies for the app's web service calls; nothing here sends a request. Each
 * static method turns its arguments, plus values from App and the application property store, into
 * a new content object. The object is either FormUrlEncodedContent made from key/value pairs, or
 * UTF-8 application/json StringContent built with Newtonsoft JObject and JArray. Many methods add
 * a platform code under "os" (Android "1", iOS "2", no key on other platforms). Many also send the
 * signed-in user's id, read from the application property "id", and send an empty string when that
 * property is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Velvetec.DBModels;
using Velvetec.Helpers;
using Velvetec.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Velvetec.WebServices
{
    /// <summary>
    /// Has no fields. Every method builds a fresh object, so calls share nothing except the static
    /// App values and the application properties they read.
    /// </summary>
    public class RequestParameter
    {
        /// <summary>
        /// Form-encoded login body. Pairs are written in this order: username, password, os
        /// (Android and iOS only), device_id, device_status, org_id.
        /// </summary>
        public static FormUrlEncodedContent UserLogin(string Username, string Password)
        {
            var content = new List<KeyValuePair<string, string>>();
            content.Add(new KeyValuePair<string, string>("username", Username));
            content.Add(new KeyValuePair<string, string>("password", Password));
            // Any platform other than Android or iOS gets no os pair at all, so the server sees
            // the body without that key rather than with an empty value.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    content.Add(new KeyValuePair<string, string>("os", "1"));
                    break;
                case Device.iOS:
                    content.Add(new KeyValuePair<string, string>("os", "2"));
                    break;
                default:
                    break;
            }

            // A non-empty push token takes priority as device_id. Only a null or zero-length
            // App.FcmToken falls back to App.DeviceId.
            if (App.FcmToken == null || App.FcmToken.Length == 0)
            {
                content.Add(new KeyValuePair<string, string>("device_id", App.DeviceId));
            }
            else
            {
                content.Add(new KeyValuePair<string, string>("device_id", App.FcmToken));
            }

            content.Add(new KeyValuePair<string, string>("device_status", App.DeviceStatus));
            content.Add(new KeyValuePair<string, string>("org_id", App.OrganizationId));



            // FormUrlEncodedContent encodes the pairs in list order as
            // application/x-www-form-urlencoded.
            return new FormUrlEncodedContent(content);
        }

        /// <summary>
        /// JSON body for registering a user's profile along with one image. The image's base64 data
        /// comes from the caller, and no file is read here.
        /// </summary>
        public static StringContent UserRegistration(string user_id, string batch_id,string firstname, 
                                                     string lastname, string middlename, string dob,
                                                     string contact1, string contact2, string gender, 
                                                     string filename, string fileType, string fileSize, string base64ImgString)
        {
            const string mediaType = "application/json";

            JObject parameter = new JObject();

            // JObject.Add throws if the same property name is added twice, so each key in these
            // builders must appear once per object.
            parameter.Add("user_id", user_id);
            parameter.Add("batch_id", batch_id);
            parameter.Add("firstname", firstname);
            parameter.Add("lastname", lastname);
            parameter.Add("middlename", middlename);
            parameter.Add("dob", dob);
            parameter.Add("contact1", contact1);
            parameter.Add("contact2", contact2);

            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    parameter.Add("os", "1");
                    break;
                case Device.iOS:
                    parameter.Add("os", "2");
                    break;
                default:
                    break;
            }

            parameter.Add("device_id", App.DeviceId);
            parameter.Add("device_status", App.DeviceStatus);
            parameter.Add("gender", gender);

            // The file name, type and size are passed through as the caller's strings. The file
            // value is the base64 text itself, so the whole image sits inline in the JSON.
            JObject userFile = new JObject();

            userFile.Add("filename", filename);
            userFile.Add("filetype", fileType);
            userFile.Add("filesize", fileSize);
            userFile.Add("file", base64ImgString);

            // user_img is always an array, and this method always puts exactly one image object in
            // it.
            JArray userFileArray = new JArray();

            userFileArray.Add(userFile);

            parameter.Add("user_img", userFileArray);

            // JObject.ToString() writes indented JSON. The body is encoded as UTF-8 and labelled
            // application/json.
            return new StringContent(parameter.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// JSON body for self-registration. It carries the same os, device and gender fields as
        /// UserRegistration but adds password, standard, location, latitude, longitude and
        /// mobile_no, and has no user_id, batch_id or image. Coordinates are sent as strings
        /// exactly as passed.
        /// </summary>
        public static StringContent RegisterUser(string firstname,
                                                     string lastname, string middlename, string dob,string password,string standard, 
                                                     string gender, string location, string latitude,
                                                     string longitude, string mobile_no)
        {
            const string mediaType = "application/json";

            JObject parameter = new JObject();

            parameter.Add("firstname", firstname);
            parameter.Add("lastname", lastname);
            parameter.Add("middlename", middlename);
            parameter.Add("dob", dob);
            parameter.Add("password", password);
            parameter.Add("standard", standard);
            parameter.Add("location", location);

            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    parameter.Add("os", "1");
                    break;
                case Device.iOS:
                    parameter.Add("os", "2");
                    break;
                default:
                    break;
            }

            parameter.Add("device_id", App.DeviceId);
            parameter.Add("device_status", App.DeviceStatus);
            parameter.Add("gender", gender);
            parameter.Add("latitude", latitude);
            parameter.Add("longitude", longitude);
            parameter.Add("mobile_no", mobile_no);

            return new StringContent(parameter.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// The single Password argument is written under both password and repeat_password, so the
        /// two always match in this body.
        /// </summary>
        public static StringContent ChangeUsernameAndPassword(string userId,string userName,string Password)
        {
            const string mediaType = "application/json";

            JObject parameter = new JObject();
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    parameter.Add("os", "1");
                    break;
                case Device.iOS:
                    parameter.Add("os", "2");
                    break;
                default:
                    break;
            }

            parameter.Add("device_id", App.DeviceId);
            // device_status here is the literal "1", not App.DeviceStatus as in the login and
            // registration bodies.
            parameter.Add("device_status", "1");
            parameter.Add("user_id", userId);
            parameter.Add("user_name", userName);
            parameter.Add("password", Password);
            parameter.Add("repeat_password", Password);

            return new StringContent(parameter.ToString(), System.Text.Encoding.UTF8, mediaType);
        }


        /// <summary>
        /// Form body that pairs a batch id with a date. The date is sent in whatever format the
        /// caller supplies.
        /// </summary>
        public static FormUrlEncodedContent StudentListFromBatchId(string batchId, string date)
        {
            
            return new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("batch_id",batchId),
                new KeyValuePair<string, string>("date",date)


            });
        }

        /// <summary>
        /// JSON body listing present students. studentsId holds the caller's array, and userId
        /// holds the stored user id, or an empty string when none is stored.
        /// </summary>
        public static StringContent UpdateStudentAttendance(string batchId, string date, JArray arrPresentStudents)
        {
            const string mediaType = "application/json";
            string userID = "";
            JArray jArrUpdateAttendance = new JArray();
            jArrUpdateAttendance.Add(arrPresentStudents);

            JObject updateAttendance = new JObject();
            updateAttendance.Add("attDate", date);
            updateAttendance.Add("batchId", batchId);
            // The stored id is read only when the "id" property exists; otherwise userID keeps its
            // empty initial value.
            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }

            updateAttendance.Add("userId", userID);
            updateAttendance.Add("studentsId", arrPresentStudents);
            return new StringContent(updateAttendance.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// Form body with a single id pair taken from the stored user id.
        /// </summary>
        public static FormUrlEncodedContent UserDetails()
        {
            string userID = "";
            List<KeyValuePair<string, string>> keyValuePair = new List<KeyValuePair<string, string>>();


            if(Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }
            keyValuePair.Add(new KeyValuePair<string ,string>("id",userID));
            return new FormUrlEncodedContent(keyValuePair);
        }

        /// <summary>
        /// Form body for the homework list. All three values are passed through unchanged.
        /// </summary>
        public static FormUrlEncodedContent HomeWorkList(string date, string userid,string role)
        {
            return new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string,string>("date", date),
                new KeyValuePair<string, string>("userid", userid),
                new KeyValuePair<string, string>("role",role)

            });
        }

        /// <summary>
        /// Sends the stored user id under emp_id alongside the course id.
        /// </summary>
        public static FormUrlEncodedContent getSubject(string courseId)
        {
            string userID = "";

            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }

            return new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("emp_id", userID),
                new KeyValuePair<string, string>("course_id", courseId)
            });
        }


        /// <summary>
        /// JSON body for new homework. The images are read from disk and embedded. An empty
        /// listofimage gives an empty img_arr.
        /// </summary>
        public static StringContent addHomeWork(string batchId, string subjectid, string title, string description, string homeworkdate, string duedate, JArray listofimage)
        {

            string userID = "";

            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }

            const string mediaType = "application/json";
            JObject addHomeworkrequest = new JObject();
            addHomeworkrequest.Add("batch_id", batchId);
            addHomeworkrequest.Add("subject_id", subjectid);
            addHomeworkrequest.Add("title", title);
            addHomeworkrequest.Add("description", description);
            addHomeworkrequest.Add("homework_date", homeworkdate);
            addHomeworkrequest.Add("due_date", duedate);
            addHomeworkrequest.Add("emp_id", userID);

            JArray imgArray = new JArray();

            // Each element must be a JObject with a "path" string. A non-object element throws
            // InvalidCastException, a missing path makes ReadAllBytes throw ArgumentNullException,
            // and a missing file throws FileNotFoundException. None of these is caught here, so
            // the caller gets the exception and no content.
            for (int i = 0; i < listofimage.Count; i++)
            {
                
                    string absolutePath = (string)((JObject)listofimage[i])["path"];
                    // The whole file is read into memory synchronously and base64 grows it by
                    // about a third. For example, a 3 MB photo becomes roughly a 4 MB string in
                    // the body.
                    string base64ImgString = Convert.ToBase64String(System.IO.File.ReadAllBytes(absolutePath));
                    // The file name is the text after the last '/'. For example,
                    // "/storage/pics/a.jpg" gives "a.jpg", and a path with no '/' is used whole.
                    string fileName = absolutePath.Split('/').Last();
                    JObject imgObj = new JObject();
                    imgObj.Add("filename", fileName);
                    imgObj.Add("file", base64ImgString);
                    imgArray.Add(imgObj);
              
            }
            addHomeworkrequest.Add("img_arr", imgArray);

            return new StringContent(addHomeworkrequest.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// JSON body for editing homework. It has the same fields as addHomeWork plus homework_id
        /// and minus homework_date. Each image entry is either uploaded in full or listed by name
        /// only.
        /// </summary>
        public static StringContent editHomeWork(string homeworkId, string batchId, string subjectid, string title, string description, string duedate, JArray listofimage)
        {

            string userID = "";

            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }

            const string mediaType = "application/json";
            JObject editHomeworkrequest = new JObject();
            editHomeworkrequest.Add("homework_id", homeworkId);
            editHomeworkrequest.Add("batch_id", batchId);
            editHomeworkrequest.Add("subject_id", subjectid);
            editHomeworkrequest.Add("title", title);
            editHomeworkrequest.Add("description", description);
            editHomeworkrequest.Add("due_date", duedate);
            editHomeworkrequest.Add("emp_id", userID);

            JArray imgArray = new JArray();

            for (int i = 0; i < listofimage.Count; i++)
            {


                JObject jData = (JObject)listofimage[i];
                // Casting to string yields null both when "albumpath" is missing and when it holds
                // JSON null. Either case takes the name-only branch below, and only entries with
                // an albumpath have their file read from disk.
                if ((string)jData["albumpath"] != null)
                {
                    string absolutePath = (string)((JObject)listofimage[i])["path"];
                    string base64ImgString = Convert.ToBase64String(System.IO.File.ReadAllBytes(absolutePath));
                    string fileName = absolutePath.Split('/').Last();
                    JObject imgObj = new JObject();
                    imgObj.Add("filename", fileName);
                    imgObj.Add("file", base64ImgString);
                    imgArray.Add(imgObj);
                }
                else
                {
                    // Name-only entries still need a "path" to derive the file name. They send
                    // filename with an empty file value and never touch the disk.
                    string absolutePath = (string)((JObject)listofimage[i])["path"];
                    string fileName = absolutePath.Split('/').Last();
                    JObject imgObj = new JObject();
                    imgObj.Add("filename", fileName);
                    imgObj.Add("file", "");
                    imgArray.Add(imgObj);
                }

            }
            editHomeworkrequest.Add("img_arr", imgArray);

            return new StringContent(editHomeworkrequest.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// Form body with one pair. Its key is camelCase homeworkId, unlike the homework_id key
        /// used by the assessment bodies.
        /// </summary>
        public static FormUrlEncodedContent deleteHomeWork(string homeworkId)
        {
            return new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("homeworkId",homeworkId)
            });
            
        }


        /// <summary>
        /// Form body with homework_id and batch_id. It is identical in content to the two-argument
        /// homeworkAssessmentSubmit.
        /// </summary>
        public static FormUrlEncodedContent homeworkAssessment(string homeworkid, string batchid)
        {
            return new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("homework_id", homeworkid),
                new KeyValuePair<string, string>("batch_id", batchid)
            });
        }

        /// <summary>
        /// Two-argument overload that returns form content. The three-argument overload further
        /// down returns JSON with per-student selections.
        /// </summary>
        public static FormUrlEncodedContent homeworkAssessmentSubmit(string homeworkid, string batchid)
        {
            return new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("homework_id", homeworkid),
                new KeyValuePair<string, string>("batch_id", batchid)
                
                
            });
        }

        /// <summary>
        /// JSON body saving one answered question. obj must not be null, because its members are
        /// read and converted with ToString.
        /// </summary>
        public static StringContent nextQuestionsSave(string examId, OnlineExamQuestionMasterModel obj)
        {

            const string mediaType = "application/json";

            string userID = "";

            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }

            JObject addNextQuestionRequest = new JObject();

            addNextQuestionRequest.Add("exam_id", examId);
            addNextQuestionRequest.Add("user_id", userID);

            // Each answer field is sent as the string form of obj's member, not as a JSON number
            // or boolean.
            addNextQuestionRequest.Add("question_id", obj.question_id.ToString());
            addNextQuestionRequest.Add("is_correct", obj.is_correct.ToString());
            addNextQuestionRequest.Add("getmarks", obj.getmarks.ToString());
            addNextQuestionRequest.Add("ans_given", obj.ans_given.ToString());
            addNextQuestionRequest.Add("device_id", App.DeviceId);

           

            // time_per_ques holds the string Utility.setHourMinDisplayWithoutSpace returns for
            // obj.time_taken, not the raw value.
            string timePerQues = Utility.setHourMinDisplayWithoutSpace(obj.time_taken);
            addNextQuestionRequest.Add("time_per_ques", timePerQues);

            return new StringContent(addNextQuestionRequest.ToString(), System.Text.Encoding.UTF8, mediaType);

        }

        /// <summary>
        /// JSON body reporting a question. It carries the exam, stored user, question and report
        /// ids as strings, and no device id.
        /// </summary>
        public static StringContent ReportErrorQuestion(string examId, string question_id, string report_id)
        {

            const string mediaType = "application/json";

            string userID = "";

            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }

            JObject addNextQuestionRequest = new JObject();

            addNextQuestionRequest.Add("exam_id", examId);
            addNextQuestionRequest.Add("user_id", userID);

            addNextQuestionRequest.Add("question_id", question_id);
            addNextQuestionRequest.Add("report_id", report_id);


            return new StringContent(addNextQuestionRequest.ToString(), System.Text.Encoding.UTF8, mediaType);

        }


        /// <summary>
        /// JSON body closing an exam. It has the same keys as updateTimeOnlineExam plus get_marks
        /// and a status value.
        /// </summary>
        public static StringContent endOnlineExam(string examId,string timeTaken,string getMarks)
        {
            const string mediaType = "application/json";

            JObject endNextQuestionRequest = new JObject();

            string userID = "";

            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }

            endNextQuestionRequest.Add("exam_id", examId);
            endNextQuestionRequest.Add("user_id", userID);
            endNextQuestionRequest.Add("time_taken", timeTaken);
            endNextQuestionRequest.Add("get_marks", getMarks);
            endNextQuestionRequest.Add("device_id", App.DeviceId);
            // status is always the literal "2" for bodies built by this method.
            endNextQuestionRequest.Add("status", "2");

            return new StringContent(endNextQuestionRequest.ToString(), System.Text.Encoding.UTF8, mediaType);
        }


        /// <summary>
        /// JSON body with the exam id, stored user id, time taken and device id. It has no marks
        /// and no status key.
        /// </summary>
        public static StringContent updateTimeOnlineExam(string examId,string timeTaken)
        {
            const string mediaType = "application/json";

            JObject endNextQuestionRequest = new JObject();

            string userID = "";

            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }

            endNextQuestionRequest.Add("exam_id", examId);
            endNextQuestionRequest.Add("user_id", userID);
            endNextQuestionRequest.Add("time_taken", timeTaken);
            endNextQuestionRequest.Add("device_id", App.DeviceId);

            return new StringContent(endNextQuestionRequest.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// Builds homework_id, batch_id and a studentsId array of {uid, is_selected} objects, one
        /// per input element, in input order.
        /// </summary>
        public static StringContent homeworkAssessmentSubmit(string homeworkid, string batchid, JArray listofstudentid)
        {
            const string mediaType = "application/json";
            JObject request = new JObject();
            request.Add("homework_id", homeworkid);
            request.Add("batch_id", batchid);
            JArray studentdata = new JArray();
            for (int i = 0; i < listofstudentid.Count; i++)
            {
                // Each element must be a JObject. A missing "uid" or "selectedvalue" key gives
                // null, which is written as JSON null. For example,
                // {"uid":"7","selectedvalue":"1"} becomes {"uid":"7","is_selected":"1"}.
                JObject data = (JObject)listofstudentid[i];
                string uid = (string)data["uid"];
                string selectedvalue = (string)data["selectedvalue"];
                JObject request1 = new JObject();
                request1.Add("uid",uid);
                request1.Add("is_selected",selectedvalue);
                studentdata.Add(request1);
            }
            request.Add("studentsId", studentdata);
            return new StringContent(request.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// JSON body for the notification list. The second argument is sent under the key total,
        /// and start is passed through unchanged.
        /// </summary>
        public static StringContent NotificationList(string start, string end)
        {
            const string mediaType = "application/json";

            string userID = "";

            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }
            JObject request = new JObject();
            request.Add("user_id",userID);
            request.Add("start",start);
            request.Add("total",end);
            return new StringContent(request.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// Straight mapping of enquiry form fields to server keys, several of them renamed. For
        /// example, dob becomes date_of_birth, contactone becomes contact_no1, and previosresult
        /// becomes previous_result.
        /// </summary>
        public static StringContent inquirylist(string standard,string medium,string board,string fullname,string address,string dob,string contactone,string contacttwo,string previousschool,string presentschool,string previosresult,string remarks)
        {
            const string mediaType = "application/json";
            JObject request = new JObject();
            request.Add("standard", standard);
            request.Add("medium", medium);
            request.Add("board", board);
            request.Add("fullname", fullname);
            request.Add("address", address);
            request.Add("date_of_birth", dob);
            request.Add("contact_no1", contactone);
            request.Add("contact_no2", contacttwo);
            request.Add("previous_school", previousschool);
            request.Add("present_school", presentschool);
            request.Add("previous_result", previosresult);
            request.Add("remarks", remarks);
            return new StringContent(request.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// JSON body with the device id and the stored user id, or an empty string when none is
        /// stored.
        /// </summary>
        public static StringContent Logout()
        {
            const string mediaType = "application/json";
            string userID = "";
            JObject request = new JObject();
            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }
            request.Add("device_id",App.DeviceId);
            request.Add("user_id", userID);
            return new StringContent(request.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// JSON body for a new exam. The batch ids become a JSON array of numbers, so a list of 3
        /// and 5 gives "batches":[3,5]. A null list throws in the foreach, and an empty list gives
        /// [].
        /// </summary>
        public static StringContent CreateNewExam(string course_id,List<int> batch_id,string paper_id ,string exam_start_date ,string exam_date ,string start_time ,string end_time,string is_publish,string ExamTime,string NagativeRatio)
        {
            const string mediaType = "application/json";
            JArray jArray = new JArray();

            foreach(int i in batch_id)
            {
                jArray.Add(i);
            }

            JObject request = new JObject();

            request.Add("course_id", course_id);
            request.Add("batches", jArray);
            request.Add("paper_id", paper_id);
            // The exam_date key is filled from exam_start_date.
            request.Add("exam_date", exam_start_date);
            request.Add("start_time", start_time);
            request.Add("end_time", end_time);
            request.Add("is_publish", is_publish);
            request.Add("exam_duration", ExamTime);
            request.Add("negative_marks", NagativeRatio);

            return new StringContent(request.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// JSON body for editing an exam by id. It uses the same date, time, publish, duration and
        /// negative-mark keys as CreateNewExam, with exam_date again taken from exam_start_date.
        /// </summary>
        public static StringContent EditExam(string id, string exam_start_date, string exam_date, string start_time, string end_time, string is_publish, string ExamTime, string NagativeRatio)
        {
            const string mediaType = "application/json";
            JObject request = new JObject();
            request.Add("id", id);

            request.Add("exam_date", exam_start_date);
            request.Add("start_time", start_time);
            request.Add("end_time", end_time);
            request.Add("is_publish", is_publish);
            request.Add("exam_duration", ExamTime);
            request.Add("negative_marks", NagativeRatio);

            return new StringContent(request.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// JSON body asking for questions per subject. Only subjects whose IdOfSubject is a key in
        /// dictionary go into subject_arr; any other subject is skipped even if it has a question
        /// count.
        /// </summary>
        public static StringContent GetQuestionListForPaperGenerator(string question_type,string _levelID, string _databaseId,ObservableCollection<NumberofQuestionsModel>subjectList,IDictionary dictionary)
        {
            // isLogin becomes true only when the "IsLoggedIn" property exists and the stored
            // "questionbank" value is true. Only then is a database key added.
            bool isLogin = false;
            if (Application.Current.Properties.ContainsKey("IsLoggedIn"))
            {
                isLogin = (bool)SharedPref.LoadApplicationProperty<bool>("questionbank");
            }
            const string mediaType = "application/json";
            JObject jsonrequest = new JObject();
            jsonrequest.Add("question_type", question_type);
            jsonrequest.Add("question_level", _levelID);
            if(isLogin)
            jsonrequest.Add("database", int.Parse(_databaseId));

            JArray subjectArray = new JArray();

            foreach(NumberofQuestionsModel model in subjectList)
            {
                JObject subjectEntry = new JObject();

                subjectEntry.Add("number_of_que", model.NumberOfQuestions.ToString());

                List<PESelectQueGroupModel> gList = new List<PESelectQueGroupModel>();
                List<string> selectedTopicList = new List<string>();


                if (dictionary.Contains(model.IdOfSubject))
                {
                    subjectEntry.Add("sub_id", model.IdOfSubject);
                    
                    // Each dictionary value must be a List<PESelectQueGroupModel>, or the cast
                    // throws. Only groups flagged IsSelected or isPartialPresent are kept.
                    List<PESelectQueGroupModel> selectList= ((List<PESelectQueGroupModel>)dictionary[model.IdOfSubject]).Where(t => t.IsSelected || t.isPartialPresent).ToList();

                    if (selectList.Count!=0)
                    {
                        
                        foreach(PESelectQueGroupModel topicGroup in selectList)
                        {
                            // Within each kept group, only items with IsSelected contribute their
                            // Id. For example, a partial group with item 3 selected and item 4 not
                            // adds only "3". A group with neither flag adds nothing, even if one
                            // of its items is selected.
                            foreach(PESelectQueItemModel topic in topicGroup )
                            {
                                if (topic.IsSelected)
                                {
                                    selectedTopicList.Add(topic.Id);
                                }
                            }
                        }
                    }
                    JArray arrayTopicIds = new JArray();
                    foreach(string topicId in selectedTopicList)
                    {
                        arrayTopicIds.Add(topicId);
                    }
                    // topic_ids is written even when it is empty, so each included subject always
                    // has number_of_que, sub_id and topic_ids.
                    subjectEntry.Add("topic_ids", arrayTopicIds);
                    subjectArray.Add(subjectEntry);
                }
            }

            jsonrequest.Add("subject_arr", subjectArray);





            return new StringContent(jsonrequest.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// JSON body requesting a replacement question for one topic. The ids in Ignore_topic_ids
        /// go into ignore_ques in list order, and a null list throws in the foreach.
        /// </summary>
        public static StringContent RefreshQuestion(string topicId, List<string> Ignore_topic_ids,string level,string _databaseId)
        {
            // Same rule as GetQuestionListForPaperGenerator: database is added only when
            // "IsLoggedIn" exists and "questionbank" is true.
            bool isLogin = false;
            if (Application.Current.Properties.ContainsKey("IsLoggedIn"))
            {
                isLogin = (bool)SharedPref.LoadApplicationProperty<bool>("questionbank");
            }
            const string mediaType = "application/json";
            JArray array = new JArray();
            foreach(string str in Ignore_topic_ids)
            {
                array.Add(str);
            }
            JObject jsonrequest = new JObject();
            jsonrequest.Add("topic_id", topicId);
            jsonrequest.Add("ignore_ques", array);
            jsonrequest.Add("level", level);
            if(isLogin)
            jsonrequest.Add("database", int.Parse(_databaseId));

            return new StringContent(jsonrequest.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// JSON body saving a paper. The subject ids go under subject_id and the question ids under
        /// question_list, each as a string array in list order. The totals are sent as strings,
        /// with the question count under total_question.
        /// </summary>
        public static StringContent SavePaper(string _courseId,List<string> subjectIdList,List<string> questionIdList,string title,string total_marks,string total_questions,string question_mark)
        {
            const string mediaType = "application/json";
            JObject jsonrequest = new JObject();
            jsonrequest.Add("course_id", _courseId);

            JArray array = new JArray();

            foreach(string str in subjectIdList)
            {
                array.Add(str);
            }

            jsonrequest.Add("subject_id", array);

            JArray array1 = new JArray();

            foreach(string str in questionIdList)
            {
                array1.Add(str);
            }

            jsonrequest.Add("question_list", array1);
            jsonrequest.Add("title", title);
            jsonrequest.Add("total_marks", total_marks);
            jsonrequest.Add("total_question", total_questions);
            jsonrequest.Add("question_mark", question_mark);

            return new StringContent(jsonrequest.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// JSON body that sends the five caller values under uppercase keys exactly as given, with
        /// no formatting or checks.
        /// </summary>
        public static StringContent chatboxData(string orderId,string customerId,string industryTypeId,string channelId,string txnAmount)
        {
            const string mediaType = "application/json";
            JObject jsonrequest = new JObject();
            jsonrequest.Add("ORDER_ID", orderId);
            jsonrequest.Add("CUST_ID", customerId);
            jsonrequest.Add("INDUSTRY_TYPE_ID", industryTypeId);
            jsonrequest.Add("CHANNEL_ID", channelId);
            jsonrequest.Add("TXN_AMOUNT", txnAmount);
            return new StringContent(jsonrequest.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// Two-argument overload. It identifies the account by mobile number instead of the stored
        /// user id, and writes the one password under both password and repeat_password.
        /// </summary>
        public static StringContent changePassword(string mobileNumber, string password)
        {
            const string mediaType = "application/json";
            JObject jsonrequest = new JObject();
            jsonrequest.Add("mobile_no", mobileNumber);
            jsonrequest.Add("password", password);
            jsonrequest.Add("repeat_password",password);
            return new StringContent(jsonrequest.ToString(), System.Text.Encoding.UTF8, mediaType);
        }

        /// <summary>
        /// Change password from the menu's popup: the logged-in user's id, the old password and
        /// the new one with its confirmation as typed.
        /// </summary>
        public static StringContent changePassword(string oldPassword, string password, string repeatPassword)
        {
            const string mediaType = "application/json";
            string userID = "";
            // Unlike the two-argument overload, repeatPassword is sent as the caller passes it,
            // without being compared to password here.
            if (Application.Current.Properties.ContainsKey("id"))
            {
                userID = SharedPref.LoadApplicationProperty<string>("id");
            }
            JObject jsonrequest = new JObject();
            jsonrequest.Add("user_id", userID);
            jsonrequest.Add("old_password", oldPassword);
            jsonrequest.Add("password", password);
            jsonrequest.Add("repeat_password", repeatPassword);
            return new StringContent(jsonrequest.ToString(), System.Text.Encoding.UTF8, mediaType);
        }
    }
}
