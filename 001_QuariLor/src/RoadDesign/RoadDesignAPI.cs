/*
 * Turns road design tables into geometry and evaluates that geometry in both directions.
 * Intersection points become straights, arcs and transition spirals (JD2Element_table), which
 * Primary_point chains from the first start point, splits at broken chains and links through Next;
 * PVI rows become grade and vertical-curve rows in the same way. Forward queries walk the line
 * lists for the first element that answers a mileage, then add a perpendicular offset, or the
 * profile plus corrections. The inverse repeats tangent projections until the along-track residual
 * vanishes. A negative mileage marks the repeated chainage after a broken chain; tunnel-section,
 * shift, segment-attitude and test routines build on these.
 */
using QuariLor.RoadDesign;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// Static, so its helpers also serve as extension methods on the element lists and line types.
    /// Element rows are read and written through integer indexers, so the column meaning each
    /// writer below assigns must match what every reader expects.
    /// </summary>
    public static class RoadDesignAPI
    {
        /// <summary>
        /// Sample measured points, one per line as three comma-separated numbers that getTestData
        /// reads as X, Y and Z. Some lines pad the separators with spaces, which the number
        /// conversion accepts.
        /// </summary>
        public const string testData = @"234666.196,33504.6508,-8.3
234666.2298,33505.4263,-8.3
234666.18,33505.4153,-8.3
234667.3644,33500.0443,-8.3
234666.0042,33505.3765,-8.3
234667.1886,33500.0056,-8.3
234918.7254,    33552.8965,  -15.758
234864.3914,    33544.3688,  -15.097
234818.9454,    33535.9435,  -14.155
234765.1653,    33524.4279,  -12.760
234666.6267,    33502.6977,  -10.200
234852.9233,33539.5861,-12.9
234589.0461,33482.7733,-10.27
234586.102998, 33482.761924, -7.878106
234586.084063, 33482.751732, -7.877310
234586.054747, 33482.735928, -7.876078
234586.035045, 33482.725321, -7.875250
234586.020591, 33482.717551, -7.874643
234586.007238, 33482.710377, -7.874083
234585.991884, 33482.702121, -7.873438
234585.979912, 33482.695694, -7.872935
234585.967816, 33482.689199, -7.872428
234585.954309, 33482.681941, -7.871860
234585.939581, 33482.674023, -7.871242
234585.925932, 33482.666688, -7.870669
234585.912456, 33482.659447, -7.870103
234585.900039, 33482.652777, -7.869582
234585.885493, 33482.644957, -7.868971
234585.871712, 33482.637551, -7.868392
234585.859156, 33482.630806, -7.867865
234585.845528, 33482.623482, -7.867293
234585.829294, 33482.614748, -7.866611
234585.817212, 33482.608260, -7.866104
234585.804688, 33482.601532, -7.865578
234585.789540, 33482.593386, -7.864942
234585.775616, 33482.585901, -7.864357
234585.760940, 33482.578009, -7.863741
234585.746118, 33482.570038, -7.863119
234585.734370, 33482.563730, -7.862626
234585.719391, 33482.555673, -7.861996
234585.707815, 33482.549458, -7.861511
234585.691144, 33482.540486, -7.860810
234585.679722, 33482.534354, -7.860331
234585.665220, 33482.526555, -7.859722
234585.652882, 33482.519927, -7.859204
234585.637781, 33482.511804, -7.858570
234585.624673, 33482.504759, -7.858019
234585.610209, 33482.496981, -7.857412
234585.599099, 33482.491017, -7.856945
234585.585228, 33482.483559, -7.856363
234585.572156, 33482.476533, -7.855814
234585.557374, 33482.468581, -7.855193
234585.544916, 33482.461888, -7.854670
234585.531834, 33482.454856, -7.854121
234585.518610, 33482.447747, -7.853566
234585.505077, 33482.440471, -7.852997
234585.493217, 33482.434100, -7.852499
234585.478793, 33482.426342, -7.851894
234585.466648, 33482.419817, -7.851384
234585.453443, 33482.412718, -7.850829
234585.440219, 33482.405609, -7.850274
234585.427332, 33482.398681, -7.849733
234585.415347, 33482.392242, -7.849230
234585.403072, 33482.385646, -7.848714
234585.390344, 33482.378804, -7.848180
234585.377764, 33482.372043, -7.847652
234585.365021, 33482.365193, -7.847116
234585.351094, 33482.357703, -7.846532
234585.339586, 33482.351521, -7.846048
234585.325959, 33482.344193, -7.845476
234585.314458, 33482.338014, -7.844993
234585.299008, 33482.329699, -7.844344
234585.287514, 33482.323524, -7.843862
234585.203834, 33482.278294, -7.840341
234585.017182, 33482.177350, -7.832487
234584.873016, 33482.099392, -7.826421
234584.856654, 33482.090581, -7.825733
234584.846813, 33482.085298, -7.825320
234584.838197, 33482.080678, -7.824959
234584.827157, 33482.074746, -7.824495
234584.816722, 33482.069141, -7.824057
234584.801750, 33482.061081, -7.823428
234584.791176, 33482.055401, -7.822984
234584.779382, 33482.049061, -7.822489
234584.768358, 33482.043137, -7.822026
234584.755971, 33482.036475, -7.821506
234584.745554, 33482.030880, -7.821069
234584.730609, 33482.022834, -7.820441
234584.718689, 33482.016425, -7.819940
234584.708135, 33482.010755, -7.819497
234584.697585, 33482.005087, -7.819054
234584.683858, 33481.997700, -7.818478
234584.673149, 33481.991946, -7.818028
234584.661100, 33481.985466, -7.817522
234584.650706, 33481.979883, -7.817086
234584.637615, 33481.972839, -7.816536
234584.624815, 33481.965953, -7.815998
234584.615792, 33481.961111, -7.815620
234584.607367, 33481.956592, -7.815266
234584.595031, 33481.949957, -7.814748
234584.583913, 33481.943980, -7.814281
234584.575208, 33481.939310, -7.813916
234584.567245, 33481.935040, -7.813582
234584.562140, 33481.932318, -7.813368
234584.559606, 33481.930987, -7.813262
234584.559618, 33481.931035, -7.813264
234584.559174, 33481.930835, -7.813246
234584.560532, 33481.931611, -7.813305
234584.560079, 33481.931406, -7.813287
234584.559315, 33481.931033, -7.813256
234584.558115, 33481.930425, -7.813206
234584.560051, 33481.931513, -7.813289
234584.560790, 33481.931954, -7.813321
234584.561670, 33481.932471, -7.813359
234584.560740, 33481.932009, -7.813321
234584.559971, 33481.931633, -7.813290
234584.560223, 33481.931810, -7.813302
234584.561389, 33481.932483, -7.813352
234584.559995, 33481.931769, -7.813294
234584.560396, 33481.932027, -7.813312
234584.559893, 33481.931796, -7.813292
234584.559386, 33481.931563, -7.813272
234584.559488, 33481.931659, -7.813277
234584.558973, 33481.931421, -7.813257
234584.558597, 33481.931259, -7.813242
234584.560625, 33481.932398, -7.813329
234584.572341, 33481.938781, -7.813823
234584.608525, 33481.958411, -7.815347
234584.630810, 33481.970517, -7.816286
234584.622478, 33481.966047, -7.815937
234584.612374, 33481.960619, -7.815513
234584.601236, 33481.954631, -7.815045
234584.590525, 33481.948874, -7.814595
234584.579840, 33481.943131, -7.814147
234584.570337, 33481.938028, -7.813748
234584.558316, 33481.931561, -7.813243
234584.547780, 33481.925899, -7.812800
234584.535015, 33481.919029, -7.812264
234584.524041, 33481.913129, -7.811803
234584.510673, 33481.905933, -7.811242
234584.500763, 33481.900608, -7.810826
234584.492175, 33481.896000, -7.810465
234584.482532, 33481.890820, -7.810060
234584.470844, 33481.884533, -7.809570
234584.462992, 33481.880323, -7.809240
234584.452345, 33481.874599, -7.808793
234584.442126, 33481.869107, -7.808364
234584.430896, 33481.863068, -7.807892
234584.421129, 33481.857820, -7.807482
234584.410635, 33481.852179, -7.807042
234584.400590, 33481.846781, -7.806620
234584.389354, 33481.840738, -7.806148
234584.380043, 33481.835737, -7.805757
234584.369421, 33481.830026, -7.805311
234584.358639, 33481.824228, -7.804858
234584.349942, 33481.819560, -7.804493
234584.338138, 33481.813208, -7.803997
234584.322503, 33481.804782, -7.803340
234584.311596, 33481.798917, -7.802882
234584.304806, 33481.795280, -7.802597
234584.296566, 33481.790859, -7.802252
234584.285365, 33481.784834, -7.801781
234584.274772, 33481.779138, -7.801336
234584.264908, 33481.773836, -7.800922
234584.256818, 33481.769495, -7.800583
234584.247703, 33481.764600, -7.800200
234584.236659, 33481.758659, -7.799736
234584.223145, 33481.751381, -7.799168
234584.214463, 33481.746719, -7.798804
234584.202867, 33481.740479, -7.798317
234584.193306, 33481.735341, -7.797915
234584.181858, 33481.729181, -7.797435
234584.171741, 33481.723742, -7.797010
234584.159700, 33481.717261, -7.796504
234584.149870, 33481.711977, -7.796091
234584.138721, 33481.705978, -7.795623
234584.130960, 33481.701815, -7.795297
234584.121440, 33481.696698, -7.794897
234584.111761, 33481.691496, -7.794491
234584.103846, 33481.687249, -7.794159
234584.095955, 33481.683015, -7.793828
234584.086725, 33481.678055, -7.793440
234584.077796, 33481.673259, -7.793065
234584.066972, 33481.667436, -7.792611
234584.057170, 33481.662166, -7.792199
234584.047530, 33481.656984, -7.791794
234584.038613, 33481.652194, -7.791420
234584.027362, 33481.646139, -7.790947
234584.018451, 33481.641352, -7.790573
234584.007788, 33481.635615, -7.790125
234583.998582, 33481.630668, -7.789739
234583.988802, 33481.625409, -7.789328
234583.979044, 33481.620163, -7.788918
234583.970724, 33481.615695, -7.788569
234583.960814, 33481.610366, -7.788153
234583.951043, 33481.605113, -7.787743
234583.943029, 33481.600811, -7.787406
234583.933128, 33481.595486, -7.786991
234583.924522, 33481.590863, -7.786629
234583.913315, 33481.584831, -7.786158
234583.905030, 33481.580382, -7.785811
234583.895280, 33481.575140, -7.785401
234583.886266, 33481.570295, -7.785023
234583.875789, 33481.564658, -7.784583
234583.867218, 33481.560054, -7.784223
234583.857480, 33481.554817, -7.783814
234583.849489, 33481.550527, -7.783478
234583.839025, 33481.544896, -7.783039
234583.831632, 33481.540930, -7.782729
234583.820739, 33481.535067, -7.782271
234583.812044, 33481.530395, -7.781906
234583.803333, 33481.525714, -7.781540
234583.793915, 33481.520650, -7.781145
234583.785207, 33481.515971, -7.780779
234583.776801, 33481.511455, -7.780426
234583.767390, 33481.506394, -7.780031
234583.755810, 33481.500159, -7.779545
234583.746109, 33481.494941, -7.779137
234583.737853, 33481.490506, -7.778790
234583.729616, 33481.486082, -7.778445
234583.722507, 33481.482268, -7.778146
234583.712404, 33481.476832, -7.777722
234583.703428, 33481.472007, -7.777345
234583.692741, 33481.466254, -7.776896
234583.681489, 33481.460195, -7.776423
234583.673545, 33481.455929, -7.776090
234583.667038, 33481.452441, -7.775817
234583.659098, 33481.448177, -7.775484
234583.650589, 33481.443605, -7.775126
234583.641926, 33481.438948, -7.774763
234583.634562, 33481.434996, -7.774454
234583.624629, 33481.429651, -7.774036
234583.617268, 33481.425701, -7.773727
234583.606480, 33481.419892, -7.773274
234583.597969, 33481.415318, -7.772917
234583.590477, 33481.411296, -7.772602
234583.582127, 33481.406809, -7.772252
234583.573779, 33481.402322, -7.771901
234583.567723, 33481.399079, -7.771647
234583.559105, 33481.394446, -7.771285
234583.548888, 33481.388947, -7.770856
234583.539709, 33481.384010, -7.770471
234583.532799, 33481.380303, -7.770181
234583.522318, 33481.374661, -7.769740
234583.510126, 33481.368090, -7.769228
234583.502658, 33481.364080, -7.768915
234583.495486, 33481.360231, -7.768614
234583.487437, 33481.355906, -7.768276
234583.477852, 33481.350749, -7.767873
234583.468680, 33481.345815, -7.767488
234583.462059, 33481.342264, -7.767210
234583.453184, 33481.337491, -7.766837
234583.445168, 33481.333184, -7.766501
234583.436006, 33481.328255, -7.766116
234583.427276, 33481.323561, -7.765749
234583.418841, 33481.319026, -7.765395
234583.410815, 33481.314713, -7.765058
234583.402093, 33481.310023, -7.764692
234583.395644, 33481.306565, -7.764421
234583.385803, 33481.301267, -7.764008
234583.377806, 33481.296970, -7.763672
234583.369794, 33481.292664, -7.763336
234583.362790, 33481.288905, -7.763042
234583.354220, 33481.284296, -7.762682
234583.346098, 33481.279931, -7.762341
234583.337108, 33481.275094, -7.761963
234583.330829, 33481.271728, -7.761700
234583.320568, 33481.266202, -7.761269
234583.312727, 33481.261989, -7.760939
234583.304040, 33481.257316, -7.760575
234583.296494, 33481.253262, -7.760258
234583.288796, 33481.249126, -7.759935
234583.280540, 33481.244687, -7.759588
234583.270726, 33481.239404, -7.759176
234583.264037, 33481.235814, -7.758895
234583.255790, 33481.231380, -7.758549
234583.246833, 33481.226561, -7.758172
234583.239169, 33481.222443, -7.757851
234583.231623, 33481.218388, -7.757534
234583.223251, 33481.213886, -7.757182
234583.215576, 33481.209762, -7.756860
234583.206211, 33481.204721, -7.756466
234583.199405, 33481.201067, -7.756181
234583.192581, 33481.197405, -7.755894
234583.184913, 33481.193284, -7.755572
234583.175160, 33481.188032, -7.755163
234583.167921, 33481.184143, -7.754859
234583.160127, 33481.179954, -7.754531
234583.152604, 33481.175912, -7.754216
234583.144817, 33481.171726, -7.753889
234583.137873, 33481.167997, -7.753597
234583.128961, 33481.163201, -7.753223
234583.121888, 33481.159402, -7.752926
234583.112140, 33481.154153, -7.752516
234583.105073, 33481.150357, -7.752220
234583.097433, 33481.146251, -7.751899
234583.090503, 33481.142529, -7.751608
234583.081609, 33481.137743, -7.751234
234583.075523, 33481.134479, -7.750979
234583.067207, 33481.130006, -7.750630
234583.060285, 33481.126288, -7.750339
234583.051823, 33481.121735, -7.749984
234583.044067, 33481.117565, -7.749658
234583.035058, 33481.112716, -7.749280
234583.027594, 33481.108704, -7.748966
234583.020113, 33481.104683, -7.748652
234583.012236, 33481.100447, -7.748321
234583.003792, 33481.095904, -7.747967
234582.996887, 33481.092196, -7.747677
234582.989834, 33481.088406, -7.747381
234582.983085, 33481.084782, -7.747097
234582.974369, 33481.080091, -7.746731
234582.966790, 33481.076017, -7.746413
234582.959196, 33481.071934, -7.746094
234582.952856, 33481.068531, -7.745828
234582.944850, 33481.064225, -7.745492
234582.937547, 33481.060300, -7.745185
234582.929698, 33481.056078, -7.744855
234582.923232, 33481.052607, -7.744584
234582.915370, 33481.048378, -7.744254
234582.907944, 33481.044387, -7.743942
234582.899823, 33481.040017, -7.743601
234582.892667, 33481.036172, -7.743300
234582.886059, 33481.032623, -7.743023
234582.878927, 33481.028790, -7.742724
234582.870401, 33481.024201, -7.742365
234582.863519, 33481.020504, -7.742076
234582.854868, 33481.015846, -7.741713
234582.847877, 33481.012090, -7.741420
234582.841414, 33481.008620, -7.741148
234582.834146, 33481.004713, -7.740843
234582.826879, 33481.000806, -7.740538
234582.820158, 33480.997196, -7.740256
234582.812633, 33480.993149, -7.739940
234582.805092, 33480.989094, -7.739623
234582.797836, 33480.985193, -7.739318
234582.791125, 33480.981588, -7.739037
234582.781811, 33480.976570, -7.738645
234582.774019, 33480.972378, -7.738318
234582.767447, 33480.968848, -7.738042
234582.761157, 33480.965471, -7.737778
234582.754327, 33480.961801, -7.737491
234582.746395, 33480.957533, -7.737158
234582.739569, 33480.953865, -7.736871
234582.733435, 33480.950573, -7.736614
234582.726465, 33480.946826, -7.736321
234582.720186, 33480.943455, -7.736058
234582.712286, 33480.939204, -7.735726
234582.706273, 33480.935977, -7.735474
234582.696738, 33480.930838, -7.735073
234582.690878, 33480.927694, -7.734827
234582.684740, 33480.924399, -7.734569
234582.678063, 33480.920811, -7.734289
234582.671129, 33480.917084, -7.733998
234582.664048, 33480.913277, -7.733701
234582.656709, 33480.909330, -7.733392
234582.650320, 33480.905898, -7.733124
234582.642707, 33480.901802, -7.732804
234582.635635, 33480.898000, -7.732507
234582.627621, 33480.893685, -7.732171
234582.621648, 33480.890480, -7.731920
234582.613770, 33480.886239, -7.731589
234582.607394, 33480.882814, -7.731321
234582.600740, 33480.879239, -7.731042
234582.594905, 33480.876108, -7.730797
234582.590293, 33480.873640, -7.730604
234582.587304, 33480.872054, -7.730479
234582.584039, 33480.870317, -7.730342
234582.580218, 33480.868279, -7.730182
234582.570620, 33480.863105, -7.729779
234582.499041, 33480.824280, -7.726764
234582.292591, 33480.712265, -7.718067
234582.282857, 33480.707014, -7.717657
234582.272173, 33480.701248, -7.717208
234582.266755, 33480.698341, -7.716981
234582.262535, 33480.696084, -7.716804
234582.256845, 33480.693029, -7.716565
234582.250494, 33480.689615, -7.716298
234582.242658, 33480.685394, -7.715969
234582.237102, 33480.682412, -7.715736
234582.231419, 33480.679360, -7.715497
234582.225884, 33480.676389, -7.715265
234582.215768, 33480.670930, -7.714840
234582.210495, 33480.668101, -7.714618
234582.203757, 33480.664477, -7.714335
234582.197406, 33480.661062, -7.714069
234582.191479, 33480.657878, -7.713820
234582.185937, 33480.654902, -7.713587
234582.179739, 33480.651571, -7.713327
234582.175279, 33480.649183, -7.713140
234582.168536, 33480.645555, -7.712857
234582.162216, 33480.642157, -7.712591
234582.155478, 33480.638532, -7.712308
234582.147959, 33480.634483, -7.711992
234582.140170, 33480.630287, -7.711665
234582.133459, 33480.626676, -7.711383
234582.127534, 33480.623492, -7.711134
234582.121210, 33480.620092, -7.710869
234582.115180, 33480.616851, -7.710616
234582.109934, 33480.614035, -7.710395
234582.103743, 33480.610707, -7.710135
234582.097699, 33480.607459, -7.709882
234582.092476, 33480.604655, -7.709663
234582.086291, 33480.601330, -7.709403
234582.079729, 33480.597800, -7.709127
234582.074364, 33480.594920, -7.708902
234582.068457, 33480.591745, -7.708654
234582.062571, 33480.588582, -7.708407
234582.056939, 33480.585557, -7.708170
234582.052504, 33480.583182, -7.707984
234582.056939, 33480.585557, -7.708170";

        #region 缓和曲线计算坐标
        /// <summary>
        /// ZH或HZ点计算坐标，判断左偏或者右偏，判断ZH段内正算还是ZH段外反算
        /// </summary>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="a0"></param>
        /// <param name="LR_direction"></param>
        /// <param name="A"></param>
        /// <param name="length_Ease_curve"></param>
        /// <param name="R1"></param>
        /// <param name="R2"></param>
        /// <param name="length_i_ZH"></param>
        /// <param name="xi_Base"></param>
        /// <param name="yi_Base"></param>
        /// <param name="ai"></param>
        private static void Ease_curve(double x0, double y0, double a0, int LR_direction, double A, double length_Ease_curve, double R1, double R2, double length_i_ZH, out double xi_Base, out double yi_Base, out double ai)
        {
            // Chooses the evaluation direction for a transition element from its two end radii,
            // where 0 stands for a straight (infinite radius). R1 > R2 means curvature grows along
            // the element, as in the entering spiral JD2Element_table writes with R1 = 0 and R2 =
            // R. That case gives K = 1, measuring forward from the zero-curvature origin.
            // Otherwise, as for the leaving spiral R1 = R, R2 = 0, K = -1 measures back toward
            // that origin. Two infinite radii compare equal and take the K = -1 path.
            if (R1 == 0)
            {
                R1 = double.PositiveInfinity;
            }
            if (R2 == 0)
            {
                R2 = double.PositiveInfinity;
            }
            if (R1 > R2)
            {
                int K = 1;
                ease_curve_xyz(K, x0, y0, a0, LR_direction, A, length_Ease_curve, R1, R2, length_i_ZH, out xi_Base, out yi_Base, out ai);
            }
            else
            {
                int K = -1;
                ease_curve_xyz(K, x0, y0, a0, LR_direction, A, length_Ease_curve, R1, R2, length_i_ZH, out xi_Base, out yi_Base, out ai);
            }
        }

        /// <summary>
        /// ZH或HZ点计算坐标，判断左偏或者右偏，判断ZH段内正算还是ZH段外反算，大R靠近ZH点，计算逻辑如下
        /// </summary>
        /// <param name="K">   小R靠近ZH点，K=-1
        ///                    大R靠近ZH点，K=1</param>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="a0"></param>
        /// <param name="LR_direction"></param>
        /// <param name="A"></param>
        /// <param name="length_Ease_curve"></param>
        /// <param name="R1"></param>
        /// <param name="R2"></param>
        /// <param name="length_i_ZH"></param>
        /// <param name="xi_Base"></param>
        /// <param name="yi_Base"></param>
        /// <param name="ai"></param>
        private static void ease_curve_xyz(int K, double x0, double y0, double a0, int LR_direction, double A, double length_Ease_curve, double R1, double R2, double length_i_ZH, out double xi_Base, out double yi_Base, out double ai)
        {
            // 计算角度
            double Ls = Math.Pow(A, 2) / R1;
            // 给出的已知长度+过渡缓和曲线的长度
            double length = length_i_ZH + Ls;
            // Ls is the spiral length from the zero-curvature origin to the element start, where
            // the radius is R1, because along a clothoid R·L = A²; with R1 infinite, Ls is 0. For
            // K = 1 the point lies length_i_ZH further from the origin. For K = -1 it lies that
            // much closer: with R1 = 800 and A² = 60000, Ls = 75, and a point 30 m into the
            // element sits 45 m from the origin. The side sign flips because moving toward the
            // origin reverses the side the spiral bends to relative to the direction of travel.
            if (K == -1)
            {
                length = Ls - length_i_ZH;
                LR_direction = -LR_direction;
            }
            // Tangent angles in radians at the point and at the element start, each l²/(2A²) for a
            // distance l from the origin; their difference is the turn from the element start to
            // the point. Example: entering spiral with A² = 60000 (Ls = 0), 30 m in: alpha_1 =
            // 900/120000 = 0.0075 rad, so for LR_direction = 1 the azimuth drops by about 0.43°.
            double alpha_1 = LR_direction * (Math.Pow(length, 2) / (2 * Math.Pow(A, 2)));
            double alpha_2 = LR_direction * (Math.Pow(Ls, 2) / (2 * Math.Pow(A, 2)));
            // For either K the azimuth decreases for LR_direction = 1 and increases for -1, the
            // same convention round_curve uses. The result is wrapped once into 0–360, which
            // covers any turn smaller than a full circle.
            ai = a0 - (alpha_1 - alpha_2) * (180 / Math.PI);
            if (ai < 0)
            {
                ai = ai + 360;
            }
            else if (ai > 360)
            {
                ai = ai - 360;
            }
            // 更新缓和曲线终点的坐标参数
            double Ls_update = Math.Pow(A, 2) / length;
            // Position of the point in the spiral's own frame, with the origin at zero curvature
            // and x along the tangent there. It uses the clothoid series in the distance l and the
            // radius A²/l reached at l, the same series getEndPtXY evaluates.
            double x1_ = length - Math.Pow(length, 3) / (40 * Math.Pow(Ls_update, 2)) + Math.Pow(length, 5) / (3456 * Math.Pow(Ls_update, 4)) - Math.Pow(length, 7) / (599040 * Math.Pow(Ls_update, 6));
            // The minus sign places LR_direction = 1 on the negative y side, so the bend matches
            // the decreasing azimuth computed above.
            double y1_ = -LR_direction * (Math.Pow(length, 2) / (6 * Ls_update) - Math.Pow(length, 4) / (336 * Math.Pow(Ls_update, 3)) + Math.Pow(length, 6) / (42240 * Math.Pow(Ls_update, 5)));
            // 缓和曲线终点的坐标参数
            double x1_Ls = Ls - Math.Pow(Ls, 3) / (40 * Math.Pow(R1, 2)) + Math.Pow(Ls, 5) / (3456 * Math.Pow(R1, 4)) - Math.Pow(Ls, 7) / (599040 * Math.Pow(R1, 6));
            // The same series at the element start, with radius R1, gives the start's position in
            // the origin frame; Matrix2 subtracts it. With R1 infinite both start coordinates come
            // out 0.
            double y1_Ls = -LR_direction * (Math.Pow(Ls, 2) / (6 * R1) - Math.Pow(Ls, 4) / (336 * Math.Pow(R1, 3)) + Math.Pow(Ls, 6) / (42240 * Math.Pow(R1, 5)));
            // 缓和曲线起点到终点的转换矩阵
            double[,] Matrix2 =
                { { Math.Cos(alpha_2), -Math.Sin(alpha_2), -x1_Ls*Math.Cos(alpha_2)+y1_Ls*Math.Sin(alpha_2) },
              { Math.Sin(alpha_2), Math.Cos(alpha_2), -x1_Ls*Math.Sin(alpha_2)-y1_Ls*Math.Cos(alpha_2) },
                { 0, 0, 1   } };
            // 根据转换矩阵将终点坐标更新到起点
            double[] p = new double[3];
            // Matrix2 subtracts the start position and rotates the difference by alpha_2, the
            // start tangent's angle. p is then the point relative to the element start, with x
            // along the start tangent. For an entering spiral, both the shift and the rotation are
            // zero.
            p[0] = Matrix2[0, 0] * x1_ + Matrix2[0, 1] * y1_ + Matrix2[0, 2];
            p[1] = Matrix2[1, 0] * x1_ + Matrix2[1, 1] * y1_ + Matrix2[1, 2];
            // 缓和曲线起点到HZ或者ZH点去的转换矩阵
            double rotateZH = a0 * Math.PI / 180;
            // Rotates the local result to azimuth a0 (x = cos, y = sin) and moves it onto the
            // start point (x0, y0). K = -1 negates the whole rotation, a 180° turn, because the
            // local x axis then points back toward the origin, opposite to the direction of
            // travel.
            double[,] Matrix = {{K*Math.Cos(rotateZH), -K* Math.Sin(rotateZH), x0},  //		K=-1表示在ZH或者HZ的20m缓和曲线段
                            {K* Math.Sin(rotateZH), K*Math.Cos(rotateZH), y0},  //		K=1表示过ZH或者HZ点后20m缓和曲线段，坐标继续计算
                            { 0, 0 ,1} };
            double[] p0 = new double[3];
            p0[0] = Matrix[0, 0] * p[0] + Matrix[0, 1] * p[1] + Matrix[0, 2];
            p0[1] = Matrix[1, 0] * p[0] + Matrix[1, 1] * p[1] + Matrix[1, 2];
            xi_Base = p0[0];
            yi_Base = p0[1];
        }

        /// <summary>
        /// Evaluates a transition point from the start radius R1 with a tuple result. Origin-frame
        /// coordinates relative to the start are combined with the directions angle1 and angle2.
        /// These are the azimuth a0 + LR·beta1 and that azimuth plus 270° or 90°. The matrix pairs
        /// their sines with y0 in the first row and their cosines with x0 in the second, and the
        /// first row is returned as xi_Base.
        /// </summary>
        private static (double xi_Base, double yi_Base, double ai) geXY(double x0, double y0, double a0, int LR_direction, double A, double length_i_ZH, double R1)
        {
            double Ls = Math.Pow(A, 2) / R1;
            double length = Ls + length_i_ZH;
            // 底下导入R值，计算缓和曲线中点
            double Ls_update = Math.Pow(A, 2) / length;
            // 求抛物线过渡段终止处的条件
            var (x1_Ls, y1_Ls) = getEndPtXY(Ls, R1);
            var (x_, y_) = getEndPtXY(length, Ls_update);
            double beta1 = Math.Pow(length_i_ZH, 2) / (2 * Math.Pow(A, 2));
            double beta2 = Math.Pow(length, 2) / (2 * Math.Pow(A, 2));
            // beta1 and beta2 are the tangent angles l²/(2A²) at length_i_ZH and at Ls +
            // length_i_ZH. They are converted to degrees before being used as azimuth offsets.
            beta1 = MathTool.RadToDeg(beta1);
            beta2 = MathTool.RadToDeg(beta2);
            //所求点的ZH点的方位角，用来和ZH点方位角一起，组成进行投影到大地坐标系的矩阵
            var angle1 = MathTool.DegToRad(AngCoordCaculater.CastAzimuth(a0 + LR_direction * beta1));
            var angle2 = MathTool.DegToRad(AngCoordCaculater.CastAzimuth(a0 + LR_direction * beta1 + (LR_direction > 0 ? 270 : 90)));
            // x and y are the point's origin-frame coordinates minus those of the element start;
            // getEndPtXY returns both with positive lateral values.
            var x = x_ - x1_Ls;
            var y = y_ - y1_Ls;
            double[,] A2 = { { Math.Sin(angle1), Math.Sin(angle2), y0 },
                             { Math.Cos(angle1), Math.Cos(angle2), x0},
                             { 0, 0, 1} };
            double[] p = new double[] { A2[0, 0] * x + A2[0, 1] * y + A2[0, 2], A2[1, 0] * x + A2[1, 1] * y + A2[1, 2] };
            // The returned azimuth is a0 moved by LR_direction·(beta1 − beta2) and passed through
            // CastAzimuth.
            double a_ = AngCoordCaculater.CastAzimuth(a0 + LR_direction * (beta1 - beta2));
            double xi_Base = p[0];
            double yi_Base = p[1];
            double ai = a_;
            return (xi_Base, yi_Base, ai);
        }

        /// <summary>
        /// 计算缓和曲线final点
        /// </summary>
        /// <param name="Ls">缓和曲线长度</param>
        /// <param name="R">final点定义为R结束的长度</param>
        private static (double x, double y) getEndPtXY(double Ls, double R)
        {
            // Clothoid series for the point at arc length Ls from the zero-curvature origin, where
            // the radius has fallen to R (so R·Ls = A²). x runs along the origin tangent and y is
            // the lateral offset, both positive. Example: Ls = 75, R = 800 gives x = 75 −
            // 421875/25600000 ≈ 74.9835 and y ≈ 1.171875 − 0.000184 ≈ 1.1717.
            var x = Ls - Math.Pow(Ls, 3) / (40 * Math.Pow(R, 2)) + Math.Pow(Ls, 5) / (3456 * Math.Pow(R, 4)) - Math.Pow(Ls, 7) / (599040 * Math.Pow(R, 6));
            var y = Math.Pow(Ls, 2) / (6 * R) - Math.Pow(Ls, 4) / (336 * Math.Pow(R, 3)) + Math.Pow(Ls, 6) / (42240 * Math.Pow(R, 5));
            return (x, y);
        }
        #endregion

        /// <summary>
        /// 计算竖曲线设计高程及常数，并增加衔接的连续竖曲线信息
        /// </summary>
        internal static (List<BaseVerLine> lines, List<VerDesignElement> verDesignElements) pretreatment_Vertical_curve_(List<VerRawDesignElement> Design_Vertical_Element_table, List<BrokenLinkElement> Broken_links_table)
        {
            // Builds the profile from PVI rows (mileage, elevation, curve radius) by sliding a
            // window of three. Each step emits the grade from the previous curve's end to the next
            // curve's start, split in two if a broken chain lies inside. It then emits the
            // symmetric vertical curve around the middle PVI, and the final grade follows the
            // loop. Columns written: [0] 0 grade or 1 curve, [1] start and [2] end mileage, [3]
            // start elevation, [4] radius, [5] incoming and [6] outgoing grade, [7] tangent
            // length.
            int pkcount = Design_Vertical_Element_table.Count;
            int brokenlinkcount = Broken_links_table.Count;
            var verticalElements = new List<VerDesignElement>();
            var verticalId = 0;
            double circleDecimalOffset = 0;
            // Expects at least three PVI rows. With two, the loop runs zero times,
            // verticalElements stays empty, and the read of verticalElements[verticalId] after the
            // loop has no element.
            for (int i = 0; i < pkcount - 2; i++)
            {

                double x0 = Design_Vertical_Element_table[i][0];
                double x1 = Design_Vertical_Element_table[i + 1][0];
                double x2 = Design_Vertical_Element_table[i + 2][0];
                double H0 = Design_Vertical_Element_table[i][1];
                double H1 = Design_Vertical_Element_table[i + 1][1];
                double H2 = Design_Vertical_Element_table[i + 2][1];
                double circle_verticals_radius1 = Design_Vertical_Element_table[i + 1][2];

                double length_full = x1 - x0;
                int intermittent_flag1 = 0;//断链标志
                double mileageIntermittent = 0;//断链里程
                double lengthIntermittent = 0;//断链长度
                // The length between the PVIs is corrected for the first broken chain strictly
                // inside (x0, x1). A row holds the mileage where the chainage stops and the
                // mileage it resumes at, and their difference is removed. Example: 10950 resuming
                // at 10949.949 gives −0.051, so a span from 10760 to 11030 becomes 270.051 long.
                for (int m = 0; m < brokenlinkcount; m++)
                {
                    if (Broken_links_table[m][0] > x0 && Broken_links_table[m][0] < x1)
                    {
                        double length1 = Broken_links_table[m][1] - Broken_links_table[m][0];
                        length_full -= length1;
                        intermittent_flag1 = 1;
                        mileageIntermittent = Broken_links_table[m][0];
                        lengthIntermittent = Broken_links_table[m][1];
                        break;
                    }
                }

                double slope = H1 - H0;
                // Grade rounded to five decimals by scaling by 10^5, rounding and scaling back.
                // Example: −2.857 / 532.103 = −0.0053692 becomes −0.00537.
                double Orthogonal_slope0_1 = Math.Round(slope / length_full * Math.Pow(10, 5)) / (Math.Pow(10, 5));
                // circleDecimalOffset is the previous curve's tangent length (0 before the first
                // curve). The grade therefore starts where that curve ended, with its elevation
                // carried along this grade from H0.
                var x_begin = x0 + circleDecimalOffset;
                var H_begin = H0 + circleDecimalOffset * Orthogonal_slope0_1;


                // The outgoing grade uses the same broken-chain correction over (x1, x2). Only its
                // length matters here; the split itself is made on the next pass, when this span
                // becomes the incoming one.
                double length_full_1 = x2 - x1;
                for (int j = 0; j < brokenlinkcount; j++)
                {
                    if (Broken_links_table[j][0] > x1 && Broken_links_table[j][0] < x2)
                    {
                        double length2 = Broken_links_table[j][1] - Broken_links_table[j][0];
                        length_full_1 -= length2;
                        break;
                    }
                }

                double slope_1 = H2 - H1;
                double Orthogonal_slope1_1_2 = Math.Round(slope_1 / length_full_1 * Math.Pow(10, 5)) / (Math.Pow(10, 5));

                // Tangent length of a symmetric vertical curve, R·|i1 − i2|/2. Example: R = 5000,
                // i1 = −0.00537, i2 = 2.64/240 = 0.011 gives T ≈ 40.925, so the curve spans x1 −
                // 40.925 to x1 + 40.925.
                double Tangent_length_1 = Math.Abs(circle_verticals_radius1 * (Orthogonal_slope0_1 - Orthogonal_slope1_1_2) / 2);

                double x1_1 = x1 - Tangent_length_1;
                var x1_2 = x1 + Tangent_length_1;
                var x1_1_delta = x1_1 - x0;
                // Curve-start elevation, taken forward from H0 along the incoming grade over the
                // mileage difference x1_1 − x0.
                var y1_1 = H0 + x1_1_delta * Orthogonal_slope0_1;

                // With a break inside the incoming grade, the grade becomes two rows: x_begin to
                // the stop mileage, then the resume mileage to the curve start. The second row
                // starts at the elevation reached at the break, so the profile stays continuous
                // while the chainage jumps.
                if (intermittent_flag1 == 1)
                {
                    double x1_disconnecttion = mileageIntermittent - x0;
                    var disconnettion_y = H0 + x1_disconnecttion * Orthogonal_slope0_1;

                    // a first verticalelement
                    verticalElements.Add(new VerDesignElement());
                    verticalId = verticalElements.Count - 1;
                    verticalElements[verticalId][0] = 0;
                    verticalElements[verticalId][1] = x_begin;
                    verticalElements[verticalId][2] = mileageIntermittent;
                    verticalElements[verticalId][3] = H_begin;
                    verticalElements[verticalId][5] = Orthogonal_slope0_1;

                    // a second verticalelement which connection with above element by flag 
                    verticalElements.Add(new VerDesignElement());
                    verticalId = verticalElements.Count - 1;
                    verticalElements[verticalId][0] = 0;
                    verticalElements[verticalId][1] = lengthIntermittent;
                    verticalElements[verticalId][2] = x1_1;
                    verticalElements[verticalId][3] = disconnettion_y;
                    verticalElements[verticalId][5] = Orthogonal_slope0_1;
                }
                else
                {

                    verticalElements.Add(new VerDesignElement());
                    verticalId = verticalElements.Count - 1;
                    verticalElements[verticalId][0] = 0;
                    verticalElements[verticalId][1] = x_begin;
                    verticalElements[verticalId][2] = x1_1;
                    verticalElements[verticalId][3] = H_begin;
                    verticalElements[verticalId][5] = Orthogonal_slope0_1;
                }
                // The vertical curve row: type 1, spanning x1 ± T, starting at elevation y1_1. It
                // keeps both grades and T so the line object can evaluate elevations inside the
                // curve.
                verticalElements.Add(new VerDesignElement());
                verticalId = verticalElements.Count - 1;
                verticalElements[verticalId][0] = 1;
                verticalElements[verticalId][1] = x1_1;
                verticalElements[verticalId][2] = x1_2;
                verticalElements[verticalId][3] = y1_1;
                verticalElements[verticalId][4] = circle_verticals_radius1;
                verticalElements[verticalId][5] = Orthogonal_slope0_1;
                verticalElements[verticalId][6] = Orthogonal_slope1_1_2;
                verticalElements[verticalId][7] = Tangent_length_1;
                // Carried into the next pass, whose grade must begin at this curve's end.
                circleDecimalOffset = Tangent_length_1;
            }

            // The last grade runs from the final curve's end to the last PVI. Its start mileage
            // and tangent length come from the last curve row written, so the window loop must
            // have run at least once.
            double x0_last = Design_Vertical_Element_table[pkcount - 2][0];
            double x1_last = Design_Vertical_Element_table[pkcount - 1][0];
            double H0_last = Design_Vertical_Element_table[pkcount - 2][1];
            double H1_last = Design_Vertical_Element_table[pkcount - 1][1];
            double Tangent_length_0 = verticalElements[verticalId][7];
            // y1_0 is that curve's end mileage ([2]), where the closing grade begins.
            double y1_0 = verticalElements[verticalId][2];

            double length_full_2 = x1_last - x0_last;

            double slope_2 = H1_last - H0_last;
            int intermittent_flag_final = 0;
            double mileageIntermittentfinal = 0;
            double lenghtIntermittentfinal = 0;
            for (int l = 0; l < brokenlinkcount; l++)
            {
                if (Broken_links_table[l][0] > x0_last && Broken_links_table[l][0] < x1_last)
                {
                    double length_final = Broken_links_table[l][1] - Broken_links_table[l][0];
                    length_full_2 -= length_final;
                    intermittent_flag_final = 1;
                    mileageIntermittentfinal = Broken_links_table[l][0];
                    lenghtIntermittentfinal = Broken_links_table[l][1];
                    break;
                }
            }
            double Orthogonal_slope_final = Math.Round(slope_2 / length_full_2 * Math.Pow(10, 5)) / (Math.Pow(10, 5));
            // Elevation at the final curve's end: the second-to-last PVI's elevation plus T along
            // the final grade.
            double y1_0_x2 = H0_last + Tangent_length_0 * Orthogonal_slope_final;

            // Same two-row split as inside the loop, used when a broken chain falls inside the
            // final span.
            if (intermittent_flag_final == 1)
            {
                double x1_disconnect = mileageIntermittentfinal - x0_last;
                double disconnect_x_y = H0_last + x1_disconnect * Orthogonal_slope_final;
                // 第一条
                verticalElements.Add(new VerDesignElement());
                verticalId = verticalElements.Count - 1;
                verticalElements[verticalId][0] = 0;
                verticalElements[verticalId][1] = y1_0;
                verticalElements[verticalId][2] = mileageIntermittentfinal;
                verticalElements[verticalId][3] = y1_0_x2;
                verticalElements[verticalId][5] = Orthogonal_slope_final;
                // 第二条
                verticalElements.Add(new VerDesignElement());
                verticalId = verticalElements.Count - 1;
                verticalElements[verticalId][0] = 0;
                verticalElements[verticalId][1] = lenghtIntermittentfinal;
                verticalElements[verticalId][2] = x1_last;
                verticalElements[verticalId][3] = disconnect_x_y;
                verticalElements[verticalId][5] = Orthogonal_slope_final;
            }
            else
            {
                verticalElements.Add(new VerDesignElement());
                verticalId = verticalElements.Count - 1;
                verticalElements[verticalId][0] = 0;
                verticalElements[verticalId][1] = y1_0;
                verticalElements[verticalId][2] = x1_last;
                verticalElements[verticalId][3] = y1_0_x2;
                verticalElements[verticalId][5] = Orthogonal_slope_final;
            }

            // Each row's ToVerLine result is linked to the following one through Next, keeping the
            // order in which the rows were emitted. The raw rows are returned alongside.
            var lines = verticalElements.Select(t => t.ToVerLine()).ToList();
            for (int i = 0; i < lines.Count - 1; i++) lines[i].Next = lines[i + 1];
            return (lines, verticalElements);
        }

        /// <summary>
        /// 计算竖曲线设计高程及常数，并增加衔接的连续竖曲线信息
        /// </summary>
        internal static (List<BaseVerLine> lines, List<VerDesignElement> verDesignElements) pretreatment_Vertical_curve(List<VerRawDesignElement> Design_Vertical_Element_table, List<BrokenLinkElement> Broken_links_table)
        {
            // Builds the same kind of profile as pretreatment_Vertical_curve_, but writes by index
            // into a preallocated table through rowCount instead of appending. Grades are not
            // rounded, and two PVIs give a single grade. With fewer than two rows neither branch
            // runs, and both returned lists are empty.
            List<VerDesignElement> Vertical_Element_table = new List<VerDesignElement>();
            int pkcount = Design_Vertical_Element_table.Count;
            int brokenlinkcount = Broken_links_table.Count;

            // Preallocates enough rows for every grade, curve and broken-chain split, indexed by
            // rowCount. Unused rows are trimmed by GetRange at the end.
            for (int i = 0; i < Math.Max(100, 3 * pkcount + brokenlinkcount + 2); i++)
            {
                Vertical_Element_table.Add(new VerDesignElement());
            }

            int rowCount = 0;//统计竖曲线数量
            // Two PVIs: one grade row from x0 to x1, split at any broken chain strictly inside the
            // span.
            if (pkcount == 2)
            {
                double x0 = Design_Vertical_Element_table[0][0];
                double x1 = Design_Vertical_Element_table[1][0];
                double H0 = Design_Vertical_Element_table[0][1];
                double H1 = Design_Vertical_Element_table[1][1];
                double y1_0 = H1 - H0;
                double x1_0 = x1 - x0;
                double slope0_1 = y1_0 / x1_0;

                Vertical_Element_table[0][0] = 0;
                Vertical_Element_table[0][1] = x0;
                Vertical_Element_table[0][2] = x1;
                Vertical_Element_table[0][3] = H0;
                Vertical_Element_table[0][5] = slope0_1;
                rowCount++;

                // This loop has no break, so every broken chain inside the span splits row
                // rowCount − 1 again. Each pass removes that chain's difference from the
                // horizontal length and recomputes the grade.
                for (int i = 0; i < brokenlinkcount; i++)
                {
                    //是否有断链
                    if (Broken_links_table[i][0] > x0 && Broken_links_table[i][0] < x1)
                    {

                        double mileageIntermittent = Broken_links_table[i][0];//断链里程
                        double lengthIntermittent = Broken_links_table[i][1];//断链长度
                        x1_0 -= lengthIntermittent - mileageIntermittent;
                        slope0_1 = y1_0 / x1_0;
                        Vertical_Element_table[rowCount - 1][5] = slope0_1;
                        Vertical_Element_table[rowCount - 1][2] = mileageIntermittent;
                        double x1_disconnect = mileageIntermittent - Vertical_Element_table[rowCount - 1][1];
                        // Elevation reached at the stop mileage, measured from the current row's
                        // start along the recomputed grade; the second row starts from it.
                        double disconnect_x_y = Vertical_Element_table[rowCount - 1][3] + x1_disconnect * slope0_1;
                        Vertical_Element_table[rowCount - 1][2] = mileageIntermittent;


                        //第二个竖曲线要素
                        Vertical_Element_table[rowCount][0] = 0;
                        // The second row starts at the mileage where the chainage resumes and
                        // keeps the same grade, so only the numbering jumps.
                        Vertical_Element_table[rowCount][1] = lengthIntermittent;
                        Vertical_Element_table[rowCount][2] = x1;
                        Vertical_Element_table[rowCount][3] = disconnect_x_y;
                        Vertical_Element_table[rowCount][5] = slope0_1;
                        rowCount++;
                    }
                }
            }
            else if (pkcount > 2)
            {

                double circleDecimalOffset = 0;
                // Three-PVI window as in the other builder. The writes below advance rowCount by
                // two rows per step, or three when the incoming grade is split.
                for (int i = 0; i < pkcount - 2; i++)
                {
                    //断链前后第一条竖曲线，第二条竖曲线
                    double x0 = Design_Vertical_Element_table[i][0];
                    double x1 = Design_Vertical_Element_table[i + 1][0];
                    double x2 = Design_Vertical_Element_table[i + 2][0];
                    double H0 = Design_Vertical_Element_table[i][1];
                    double H1 = Design_Vertical_Element_table[i + 1][1];
                    double H2 = Design_Vertical_Element_table[i + 2][1];
                    double circle_verticals_radius1 = Design_Vertical_Element_table[i + 1][2];
                    double length_full = x1 - x0;

                    //计算出断链前后竖曲线长度
                    int intermittent_flag1 = 0;//断链标志
                    double mileageIntermittent = 0;//断链里程
                    double lenghtIntermittent = 0;//断链长度
                    for (int m = 0; m < brokenlinkcount; m++)
                    {
                        //是否有断链
                        if (Broken_links_table[m][0] > x0 && Broken_links_table[m][0] < x1)
                        {
                            double length1 = Broken_links_table[m][1] - Broken_links_table[m][0];
                            length_full -= length1;
                            intermittent_flag1 = 1;
                            mileageIntermittent = Broken_links_table[m][0];
                            lenghtIntermittent = Broken_links_table[m][1];
                            break;
                        }
                    }
                    //第一条直坡段
                    double slope = H1 - H0;
                    // Unrounded grade over the chain-corrected length.
                    double Orthogonal_slope0_1 = slope / length_full;
                    var x0_1 = x0 + circleDecimalOffset;
                    var H0_1 = H0 + circleDecimalOffset * Orthogonal_slope0_1;

                    double length_full_1 = x2 - x1;
                    for (int j = 0; j < brokenlinkcount; j++)
                    {
                        //是否有断链

                        if (Broken_links_table[j][0] > x1 && Broken_links_table[j][0] < x2)
                        {
                            double length2 = Broken_links_table[j][1] - Broken_links_table[j][0];
                            length_full_1 -= length2;
                            break;
                        }

                    }
                    //第二条直坡段
                    double slope_1 = H2 - H1;
                    double Orthogonal_slope1_1_2 = slope_1 / length_full_1;

                    // Example: R = 3000 with grades 0.01 and −0.02 gives T = 3000·0.03/2 = 45.
                    double Tangent_length_1 = Math.Abs(circle_verticals_radius1 * (Orthogonal_slope0_1 - Orthogonal_slope1_1_2) / 2);//求切线长
                    double x1_1 = x1 - Tangent_length_1;
                    var x1_2 = x1 + Tangent_length_1;
                    var x1_1_delta = x1 - x1_1;
                    // Curve-start elevation measured back from the PVI by T along the incoming
                    // grade, so a broken chain between x0 and x1 does not enter it.
                    var y1_1 = H1 - x1_1_delta * Orthogonal_slope0_1;

                    // A split writes the first half here and advances rowCount once; the shared
                    // increment below then moves to the curve row.
                    if (intermittent_flag1 == 1)
                    {
                        double x1_disconnect = mileageIntermittent - x0;
                        var disconnect_y = H0 + x1_disconnect * Orthogonal_slope0_1;
                        //第一条
                        Vertical_Element_table[rowCount][0] = 0;
                        Vertical_Element_table[rowCount][1] = x0_1;
                        Vertical_Element_table[rowCount][2] = mileageIntermittent;
                        Vertical_Element_table[rowCount][3] = H0_1;
                        Vertical_Element_table[rowCount][5] = Orthogonal_slope0_1;
                        rowCount++;

                        //第二条
                        Vertical_Element_table[rowCount][0] = 0;
                        Vertical_Element_table[rowCount][1] = lenghtIntermittent;
                        Vertical_Element_table[rowCount][2] = x1_1;
                        Vertical_Element_table[rowCount][3] = disconnect_y;
                        Vertical_Element_table[rowCount][5] = Orthogonal_slope0_1;
                    }
                    else
                    {
                        //第一条
                        Vertical_Element_table[rowCount][0] = 0;
                        Vertical_Element_table[rowCount][1] = x0_1;
                        Vertical_Element_table[rowCount][2] = x1_1;
                        Vertical_Element_table[rowCount][3] = H0_1;
                        Vertical_Element_table[rowCount][5] = Orthogonal_slope0_1;
                    }
                    // rowCount moves on once for the single grade, or a second time after the
                    // broken-chain split (the first rowCount++ is inside that branch).
                    rowCount++;
                    //第三条
                    Vertical_Element_table[rowCount][0] = 1;
                    Vertical_Element_table[rowCount][1] = x1_1;
                    Vertical_Element_table[rowCount][2] = x1_2;
                    Vertical_Element_table[rowCount][3] = y1_1;
                    Vertical_Element_table[rowCount][4] = circle_verticals_radius1;
                    Vertical_Element_table[rowCount][5] = Orthogonal_slope0_1;
                    Vertical_Element_table[rowCount][6] = Orthogonal_slope1_1_2;
                    Vertical_Element_table[rowCount][7] = Tangent_length_1;
                    rowCount++;

                    // The next grade starts T after its first PVI, which is this curve's end.
                    circleDecimalOffset = Tangent_length_1;
                }

                //断链后最后一条竖曲线
                double x0_n = Design_Vertical_Element_table[pkcount - 2][0];
                double x1_n = Design_Vertical_Element_table[pkcount - 1][0];
                double H0_n = Design_Vertical_Element_table[pkcount - 2][1];
                double H1_n = Design_Vertical_Element_table[pkcount - 1][1];
                // Row rowCount−1 is the last vertical curve written by the loop; with pkcount > 2 the
                // loop runs at least once, so it exists.
                double Tangent_length_0 = Vertical_Element_table[rowCount - 1][7];
                // y1_0 is the end mileage of that last curve, where the closing grade begins.
                // y1_0_x2 below is the elevation T beyond the second-to-last PVI.
                double y1_0 = Vertical_Element_table[rowCount - 1][2];

                double length_full2 = x1_n - x0_n;

                double slope_2 = H1_n - H0_n;
                int intermittent_flag_final = 0;

                double mileageIntermittentfinal = 0;
                double lenghtIntermittentfinal = 0;
                for (int m = 0; m < brokenlinkcount; m++)
                {
                    if (Broken_links_table[m][0] > x0_n && Broken_links_table[m][0] < x1_n)
                    {
                        double length2 = Broken_links_table[m][1] - Broken_links_table[m][0];
                        length_full2 -= length2;
                        intermittent_flag_final = 1;
                        mileageIntermittentfinal = Broken_links_table[m][0];
                        lenghtIntermittentfinal = Broken_links_table[m][1];
                        break;
                    }
                }
                // The closing grade uses the same chain-corrected length as the grades inside the
                // loop.
                double Orthogonal_slope_final = slope_2 / length_full2;
                double y1_0_x2 = H0_n + Tangent_length_0 * Orthogonal_slope_final;

                if (intermittent_flag_final == 1)
                {
                    double x1_disconnect = mileageIntermittentfinal - x0_n;
                    double disconnect_x_y = H0_n + x1_disconnect * Orthogonal_slope_final;
                    //第一条
                    Vertical_Element_table[rowCount][0] = 0;
                    Vertical_Element_table[rowCount][1] = y1_0;
                    Vertical_Element_table[rowCount][2] = mileageIntermittentfinal;
                    Vertical_Element_table[rowCount][3] = y1_0_x2;
                    Vertical_Element_table[rowCount][5] = Orthogonal_slope_final;
                    rowCount++;
                    //第二条
                    Vertical_Element_table[rowCount][0] = 0;
                    Vertical_Element_table[rowCount][1] = lenghtIntermittentfinal;
                    Vertical_Element_table[rowCount][2] = x1_n;
                    Vertical_Element_table[rowCount][3] = disconnect_x_y;
                    Vertical_Element_table[rowCount][5] = Orthogonal_slope_final;
                    rowCount++;
                }
                else
                {
                    //第一条
                    Vertical_Element_table[rowCount][0] = 0;
                    Vertical_Element_table[rowCount][1] = y1_0;
                    Vertical_Element_table[rowCount][2] = x1_n;
                    Vertical_Element_table[rowCount][3] = y1_0_x2;
                    Vertical_Element_table[rowCount][5] = Orthogonal_slope_final;
                    rowCount++;
                }
            }

            //释放list
            Vertical_Element_table = Vertical_Element_table.GetRange(0, rowCount);
            // The rows are trimmed to the rowCount actually written before conversion, so no
            // preallocated blank rows become lines.
            var lines = Vertical_Element_table.Select(t => t.ToVerLine()).ToList();
            for (int i = 0; i < lines.Count - 1; i++) lines[i].Next = lines[i + 1];
            return (lines, Vertical_Element_table);
        }

        /// <summary>
        /// Debug dump of vertical rows: one line per row, columns 0–7 at six decimals, separated by
        /// spaces. File.WriteAllText replaces any existing file and throws if the temp folder under
        /// the application base directory is missing.
        /// </summary>
        public static void Log(this List<VerDesignElement> Vertical_Element_table, string fileName)
        {
            StringBuilder sb = new StringBuilder(10000);
            for (int i = 0; i < Vertical_Element_table.Count; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    sb.Append(Vertical_Element_table[i][j].ToString("F6") + " ");
                }
                sb.AppendLine();
            }

            System.IO.File.WriteAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", fileName), sb.ToString());
        }

        /// <summary>
        /// 平面线元预处理，将JD_table里的数据转换为线元表，并计算出里程，
        /// </summary>
        /// <param name="designElements"></param>
        /// <param name="brokenLinkElements"></param>
        /// <returns></returns>
        internal static (List<BaseHorLine> lines, List<HorDesignElement> designElements) Primary_point(List<HorDesignElement> designElements, List<BrokenLinkElement> brokenLinkElements)
        {
            //根据断链及是否有缓和曲线将原表扩充为基础线元信息表，便于计算
            int Element_num = designElements.Count;
            //给Element_table分配扩充的内存
            List<HorDesignElement> Element_table = new List<HorDesignElement>(designElements.Count);
            // Copies the ten columns of every design element into a working table. Columns: [0]
            // type (0 straight, 1 arc, 2 transition), [1] x, [2] y, [3] azimuth in degrees, [4]
            // start radius, [5] end radius, [6] A, [7] side ±1, [8] start mileage, [9] end
            // mileage.
            for (int i = 0; i < Element_num; i++)
            {
                Element_table.Add(new HorDesignElement());
                for (int j = 0; j < 10; j++)
                {
                    Element_table[i][j] = designElements[i][j];
                }
            }
            // Two blank rows per broken chain leave room for the splits below; the while loops
            // there grow the table further if needed.
            for (int i = 0; i < brokenLinkElements.Count * 2; i++)
            {
                Element_table.Add(new HorDesignElement());
            }
            // Walks the elements in order and writes each one's end point and end azimuth into the
            // next row as its start. Only row 0's start has to be right on input; any start given
            // for a later row is overwritten. The order matters, because row i+1 is evaluated from
            // the start just written. A type outside 0–2 leaves the next row's start as given.
            for (int i = 0; i < Element_num; ++i)
            {
                var type = (int)designElements[i][0];
                double x_0 = Element_table[i][1];
                double y_0 = Element_table[i][2];
                double a_0 = Element_table[i][3];
                switch (type)
                {
                    //直线段类型
                    case 0:
                        double length_i_0 = designElements[i][9] - designElements[i][8];
                        double xi, yi;
                        // A straight keeps its azimuth, so the next row starts at the end point
                        // with the same a_0.
                        straight_line_xy(x_0, y_0, a_0, length_i_0, out xi, out yi);
                        if (i < Element_num - 1)
                        {
                            Element_table[i + 1][1] = xi;
                            Element_table[i + 1][2] = yi;
                            Element_table[i + 1][3] = a_0;
                        };
                        break;
                    // 圆曲线段类型
                    case 1:
                        var LR_direction0 = (int)designElements[i][7];
                        double R_1 = designElements[i][4];
                        double length_i_HY = designElements[i][9] - designElements[i][8];
                        double xi_Base, yi_Base, ai;
                        // The arc is evaluated at its full length, so its end point and tangent
                        // become the next start.
                        round_curve(x_0, y_0, a_0, LR_direction0, R_1, length_i_HY, out xi_Base, out yi_Base, out ai);

                        //更新下一条曲线的起点
                        if (i < Element_num - 1)
                        {
                            Element_table[i + 1][1] = xi_Base;
                            Element_table[i + 1][2] = yi_Base;
                            Element_table[i + 1][3] = ai;
                        }
                        break;

                    //缓和曲线
                    case 2:
                        {
                            var LR_direction = (int)designElements[i][7];
                            double R1 = designElements[i][4];
                            double R2 = designElements[i][5];
                            double A = designElements[i][6];
                            double length_Ease_curve = designElements[i][9] - designElements[i][8]; ;
                            double length_i_ZH = designElements[i][9] - designElements[i][8];
                            double x1, y1, a1;
                            // The transition is evaluated at its full length; length_i_ZH equals
                            // the element length here.
                            Ease_curve(x_0, y_0, a_0, LR_direction, A, length_Ease_curve, R1, R2, length_i_ZH, out x1, out y1, out a1);

                            //更新下一条曲线的起点
                            if (i < Element_num - 1)
                            {
                                Element_table[i + 1][1] = x1;
                                Element_table[i + 1][2] = y1;
                                Element_table[i + 1][3] = a1;
                            }

                            break;
                        }
                }
            }
            //补充在Element_table附加表里补充断链信息，便于计算
            //在补充标志断链之后的里程的同时处理衔接直线曲线和衔接的缓和曲线，方便计算
            for (int m = 0; m < brokenLinkElements.Count; m++)
            {
                // Splits are applied one broken chain at a time, in table order, against the
                // already split table.
                for (int i = 0; i < Element_num; i++)
                {
                    // The first element whose open mileage range strictly contains the stop
                    // mileage is split. A stop mileage equal to an element boundary splits
                    // nothing, and each broken chain splits at most one element because of the
                    // break below.
                    if (brokenLinkElements[m][0] > Element_table[i][8] && brokenLinkElements[m][0] < Element_table[i][9])
                    {
                        // Element_num now counts the extra half. Row i keeps the first half and
                        // row i+1 will hold the second.
                        Element_num++;
                        double Length = brokenLinkElements[m][1] - brokenLinkElements[m][0];

                        // Shifts the rows after i down one place, copying from the end backward so
                        // that no row is overwritten before it has been copied.
                        for (int j = Element_num - 1; j >= (i + 1); j--)
                        {
                            for (int n = 0; n < 10; n++)
                            {
                                // Grows the table when the preallocated blank rows run out, so
                                // index j + 1 always exists before the copy.
                                while (j + 1 > Element_table.Count - 1)
                                {
                                    Element_table.Add(new HorDesignElement());
                                }
                                Element_table[j + 1][n] = Element_table[j][n];
                            };
                        }
                        //短链增长的
                        for (int n = 0; n < 10; n++)
                        {
                            while (i + 1 > Element_table.Count - 1)
                            {
                                Element_table.Add(new HorDesignElement());
                            }
                            // Row i+1 becomes a copy of row i, so both halves share type, side,
                            // radii and A until the second half's start is recomputed below.
                            Element_table[i + 1][n] = Element_table[i][n];
                        };

                        // Every row after the split has its mileages moved by Length = resume −
                        // stop. For example, 10949.949 − 10950 = −0.051, so later mileages follow
                        // the restarted chainage.
                        for (int j = i + 1; j <= Element_num; j++)
                        {
                            while (j > Element_table.Count - 1)
                            {
                                Element_table.Add(new HorDesignElement());
                            }
                            Element_table[j][8] = Element_table[j][8] + Length;
                            Element_table[j][9] = Element_table[j][9] + Length;
                        }

                        double ZH = brokenLinkElements[m][0];
                        double HZ = brokenLinkElements[m][1];

                        while (i > Element_table.Count - 1)
                        {
                            Element_table.Add(new HorDesignElement());
                        }
                        while (i + 1 > Element_table.Count - 1)
                        {
                            Element_table.Add(new HorDesignElement());
                        }
                        // The first half ends at the stop mileage and the second begins at the
                        // resume mileage. The geometry is continuous; only the numbering jumps.
                        Element_table[i][9] = ZH;
                        Element_table[i + 1][8] = HZ;


                        double xi_X = Element_table[i][1];
                        double yi_Y = Element_table[i][2];
                        double ai_A = Element_table[i][3];
                        // Length of the first half, from its start to the stop mileage. The
                        // element is evaluated at this length to get the second half's start.
                        double length_i_HY_Y = Element_table[i][9] - Element_table[i][8];


                        double xi1, yi2;
                        double ai1 = ai_A;

                        // The second half's start point and azimuth come from evaluating element i
                        // at the break; a split transition also takes the radius reached there as
                        // its first radius.
                        switch ((int)Element_table[i][0])
                        {
                            case 1:
                                round_curve(xi_X, yi_Y, ai_A, (int)Element_table[i][7], Element_table[i][4], length_i_HY_Y, out xi1, out yi2, out ai1);
                                break;
                            case 2:
                                {
                                    double A_s = Element_table[i][6];
                                    double R1_s = Element_table[i][4];
                                    double R2_s = Element_table[i][5];
                                    Ease_curve(xi_X, yi_Y, ai_A, (int)Element_table[i][7], A_s, length_i_HY_Y, R1_s, R2_s, length_i_HY_Y, out xi1, out yi2, out ai1);
                                    // The second half of a split transition starts where the
                                    // radius is A²/Ls_split, Ls_split being the distance from the
                                    // zero-curvature origin to the break. Entering spiral (R1 = 0)
                                    // with A² = 60000 and L = 30: Ls_split = 30, radius 2000.
                                    // Leaving spiral R1 = 800, R2 = 0: Ls = 75, Ls_split = 45,
                                    // radius ≈ 1333.3. Ease_curve then evaluates that half from
                                    // the new R1.
                                    double Ls_s = R1_s == 0 ? 0 : A_s * A_s / R1_s;
                                    double Ls_split = (R1_s == 0 || (R2_s != 0 && R1_s > R2_s)) ? Ls_s + length_i_HY_Y : Ls_s - length_i_HY_Y;
                                    Element_table[i + 1][4] = A_s * A_s / Ls_split;
                                    break;
                                }
                            default:
                                // Any type other than arc or transition is evaluated as a straight
                                // along its azimuth.
                                straight_line_xy(xi_X, yi_Y, ai_A, length_i_HY_Y, out xi1, out yi2);
                                break;
                        }
                        // The second half starts at the evaluated point and tangent, so the
                        // alignment continues unbroken across the split.
                        Element_table[i + 1][1] = xi1;
                        Element_table[i + 1][2] = yi2;
                        Element_table[i + 1][3] = ai1;

                        break;
                    }
                }
            }
            //生成新的Element_table，方便指针前后关联
            var lines = Element_table.GetRange(0, Element_num).Select(t => t.ToHorLine()).ToList();
            // Only the first Element_num rows become lines, chained through Next. The table
            // returned alongside still holds any unused blank rows after them.
            for (int i = 0; i < lines.Count - 1; i++) lines[i].Next = lines[i + 1];
            return (lines, Element_table);
        }

        /// <summary>
        /// Debug dump of horizontal rows: all ten columns at five decimals, comma-separated,
        /// written to the same temp folder as the other Log overloads.
        /// </summary>
        internal static void Log(this List<HorDesignElement> Design_table, string fileName)
        {
            StringBuilder sb = new StringBuilder(10000);
            for (int j = 0; j < Design_table.Count; j++)
            {
                for (int i = 0; i < 10; i++)
                {
                    sb.Append(Design_table[j][i].ToString("F5") + ", ");
                }
                sb.AppendLine();
            }
            System.IO.File.WriteAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", fileName), sb.ToString());
        }

        /// <summary>
        /// 交点表转换为线元表
        /// </summary>
        /// <param name="JD_table"></param>
        /// <returns></returns>
        private static List<HorDesignElement> JD2Element_table_(List<PointElement> JD_table)
        {
            // Converts intersection-point rows into element rows using a single spiral length per
            // curve and one tangent length on both sides. Point columns: [1] mileage, read from
            // the first row only; [2] x; [3] y; [4] entering spiral length; [5] radius; [6]
            // leaving spiral length.
            double x_end = 0;
            double y_end = 0;
            double ZH = 0;
            double azimuth1 = 0;
            double HZ = 0;
            double length2 = 0;
            double T = 0;
            int JD_num = JD_table.Count;
            int row = 0;
            double last_HZ = JD_table[0][1];
            double last_T = 0;
            List<HorDesignElement> Element_table = new List<HorDesignElement>(JD_table.Count * 4);
            // Needs at least three points. With fewer, no first row is added, and the closing
            // straight written after the loop has no row to index.
            if (JD_num - 2 > 0)
            {
                Element_table.Add(new HorDesignElement());
            }
            for (int i = 0; i < JD_num - 2; i++)
            {
                double x0 = JD_table[i][2];
                double y0 = JD_table[i][3];
                double x1 = JD_table[i + 1][2];
                double y1 = JD_table[i + 1][3];
                double x2 = JD_table[i + 2][2];
                double y2 = JD_table[i + 2][3];
                double R = JD_table[i + 1][5];
                double dx1 = x1 - x0;
                double dy1 = y1 - y0;
                // Azimuths come from Atan2(dy, dx), so they are measured from the x axis toward y
                // and moved into 0–360.
                azimuth1 = Math.Atan2(dy1, dx1) * 180 / Math.PI;
                if (azimuth1 < 0) azimuth1 += 360;
                double length1 = Math.Sqrt(dx1 * dx1 + dy1 * dy1);
                double dx2 = x2 - x1;
                double dy2 = y2 - y1;
                double azimuth2 = Math.Atan2(dy2, dx2) * 180 / Math.PI;
                if (azimuth2 < 0) azimuth2 += 360;
                length2 = Math.Sqrt(dx2 * dx2 + dy2 * dy2);
                //转角
                double turn_angle = azimuth1 - azimuth2;
                // The turn angle is positive when the azimuth decreases from the incoming to the
                // outgoing tangent, which becomes side 1 below. Differences below −180 are brought
                // back by adding 360.
                if (turn_angle < -180)
                {
                    turn_angle += 360;
                }
                double Ls1 = JD_table[i + 1][4];
                double Ls2 = JD_table[i + 1][6];
                //切线增长值及内移值
                double m = Ls1 / 2 - Math.Pow(Ls1, 3) / (240 * R * R);
                // Spiral tangent extension m and shift p for spiral length Ls1 and radius R, from
                // their usual series. Example: Ls1 = 75, R = 800 gives m ≈ 37.4973 and p ≈ 0.2929.
                double p = Math.Pow(Ls1, 2) / (24 * R) - Math.Pow(Ls1, 4) / (2688 * R * R * R);
                // Each spiral turns Ls1/(2R), so the circular part is R·Δ − Ls1. Adding two
                // spirals of Ls1 gives the total R·Δ + Ls1.
                double curve_length = Math.Abs(turn_angle) * R * Math.PI / 180 + Ls1;
                // Tangent length from the intersection point to each spiral start, m + (R +
                // p)·tan(Δ/2).
                T = m + (R + p) * Math.Abs(Math.Tan(turn_angle / 2 * Math.PI / 180));
                // Straight between the previous curve's end and this curve's start: the distance
                // between intersection points minus both tangents. Mileages accumulate from the
                // first row's mileage.
                double straight_length = length1 - T - last_T;
                ZH = last_HZ + straight_length;
                HZ = ZH + curve_length;
                double HY = ZH + Ls1;
                double YH = ZH + curve_length - Ls2;
                double A = Math.Sqrt(Ls1 * R);
                // End point one tangent length past the intersection point; only the last value is
                // used, as the start of the closing straight.
                x_end = x1 + T * Math.Cos(azimuth1 * Math.PI / 180);
                y_end = y1 + T * Math.Sin(azimuth1 * Math.PI / 180);
                last_T = T;
                // Rows are written by index, and a blank row is appended after each, so the row
                // index always has an element to fill next. The straight is skipped when the
                // tangents meet or overlap.
                if (last_HZ < ZH)
                {
                    Element_table[row][0] = 0;
                    Element_table[row][1] = x0;
                    Element_table[row][2] = y0;
                    Element_table[row][3] = azimuth1;
                    Element_table[row][8] = last_HZ;
                    Element_table[row][9] = ZH;
                    Element_table.Add(new HorDesignElement());
                    row++;
                }
                if (ZH < HY)
                {
                    Element_table[row][0] = 2;
                    Element_table[row][4] = 0;
                    Element_table[row][5] = R;
                    Element_table[row][6] = A;
                    Element_table[row][7] = turn_angle > 0 ? 1 : -1;
                    Element_table[row][8] = ZH;
                    Element_table[row][9] = HY;
                    Element_table.Add(new HorDesignElement());
                    row++;
                }
                Element_table[row][0] = 1;
                Element_table[row][4] = R;
                Element_table[row][5] = R;
                Element_table[row][7] = turn_angle > 0 ? 1 : -1;
                Element_table[row][8] = HY;
                Element_table[row][9] = YH;
                Element_table.Add(new HorDesignElement());
                row++;
                Element_table[row][0] = 2;
                Element_table[row][4] = R;
                Element_table[row][5] = 0;
                Element_table[row][6] = A;
                Element_table[row][7] = turn_angle > 0 ? 1 : -1;
                Element_table[row][8] = YH;
                Element_table[row][9] = HZ;
                Element_table.Add(new HorDesignElement());
                row++;
                last_HZ = HZ;
            }
            // Closing straight from the last curve's end mileage, running the last leg length
            // minus T.
            Element_table[row][0] = 0;
            Element_table[row][1] = x_end;
            Element_table[row][2] = y_end;
            Element_table[row][3] = azimuth1;
            Element_table[row][8] = HZ;
            Element_table[row][9] = HZ + length2 - T;
            return Element_table;
        }

        /// <summary>
        /// 交点表转换为线元表
        /// </summary>
        /// <param name="JD_table"></param>
        /// <returns></returns>
        private static List<HorDesignElement> JD2Element_table__(List<PointElement> JD_table)
        {
            // Converts intersection points with equal spirals on both sides of each curve. Two
            // points give a single straight. When the straight before a curve comes out negative,
            // the caller's first point is moved to T before the intersection point along the
            // incoming tangent.
            double x_end = 0;
            double y_end = 0;
            double ZH = 0;
            double azimuth1 = 0;
            double azimuth2 = 0;
            double HZ = 0;
            double length2 = 0;
            double T = 0;
            int row = 0;
            double last_HZ = JD_table[0][1];
            double last_T = 0;
            int JD_num = JD_table.Count;
            List<HorDesignElement> Element_table = new List<HorDesignElement>(JD_table.Count * 4);
            // Three or more points run the curve loop. Otherwise a single straight is built
            // between the first two points, and fewer than two points fail at the index of the
            // second one.
            if (JD_num > 2)
            {
                Element_table.Add(new HorDesignElement());
                double x0, y0, x1, y1, dx1, dy1;
                for (int i = 0; i < JD_num - 2; i++)
                {
                    x0 = JD_table[i][2];
                    y0 = JD_table[i][3];
                    x1 = JD_table[i + 1][2];
                    y1 = JD_table[i + 1][3];
                    double x2 = JD_table[i + 2][2];
                    double y2 = JD_table[i + 2][3];
                    double R = JD_table[i + 1][5];
                    dx1 = x1 - x0;
                    dy1 = y1 - y0;
                    azimuth1 = Math.Atan2(dy1, dx1) * 180 / Math.PI;
                    if (azimuth1 < 0)
                    {
                        azimuth1 += 360;
                    }
                    double length1 = Math.Sqrt(dx1 * dx1 + dy1 * dy1);
                    double dx2 = x2 - x1;
                    double dy2 = y2 - y1;
                    azimuth2 = Math.Atan2(dy2, dx2) * 180 / Math.PI;
                    if (azimuth2 < 0)
                    {
                        azimuth2 += 360;
                    }
                    length2 = Math.Sqrt(dx2 * dx2 + dy2 * dy2);
                    //转角
                    double turn_angle = azimuth1 - azimuth2;
                    if (turn_angle < -180)
                    {
                        turn_angle += 360;
                    }
                    double Ls1 = JD_table[i + 1][4];
                    double Ls2 = JD_table[i + 1][6];
                    //切线增长值及内移值
                    double m = Ls1 / 2 - Math.Pow(Ls1, 3) / (240 * R * R);
                    double p = Math.Pow(Ls1, 2) / (24 * R) - Math.Pow(Ls1, 4) / (2688 * R * R * R);
                    double curve_length = Math.Abs(turn_angle) * R * Math.PI / 180 + Ls1;
                    T = m + (R + p) * Math.Abs(Math.Tan(turn_angle / 2 * Math.PI / 180));
                    double straight_length = length1 - T - last_T;
                    ZH = last_HZ + straight_length;
                    HZ = ZH + curve_length;
                    double HY = ZH + Ls1;
                    double YH = ZH + curve_length - Ls2;
                    double A = Math.Sqrt(Ls1 * R);
                    //直线段长度不足时，修正起点坐标
                    if (straight_length < 0)
                    {
                        // The first point is moved back along the incoming tangent from this
                        // intersection point, which changes the caller's row. Row 0 takes its
                        // start from it at the end.
                        double x_start = x1 - T * Math.Cos(azimuth1 * Math.PI / 180);
                        double y_start = y1 - T * Math.Sin(azimuth1 * Math.PI / 180);
                        JD_table[0][2] = x_start;
                        JD_table[0][3] = y_start;
                    }
                    // The leaving tangent point, T past the intersection point along the outgoing
                    // azimuth; the closing straight starts from the last one.
                    x_end = x1 + T * Math.Cos(azimuth2 * Math.PI / 180);
                    y_end = y1 + T * Math.Sin(azimuth2 * Math.PI / 180);
                    last_T = T;
                    if (last_HZ < ZH)
                    {
                        Element_table[row][0] = 0;
                        Element_table[row][1] = x0;
                        Element_table[row][2] = y0;
                        Element_table[row][3] = azimuth1;
                        Element_table[row][8] = last_HZ;
                        Element_table[row][9] = ZH;
                        Element_table.Add(new HorDesignElement());
                        row++;
                    }
                    if (ZH < HY)
                    {
                        Element_table[row][0] = 2;
                        Element_table[row][4] = 0;
                        Element_table[row][5] = R;
                        Element_table[row][6] = A;
                        Element_table[row][7] = turn_angle > 0 ? 1 : -1;
                        Element_table[row][8] = ZH;
                        Element_table[row][9] = HY;
                        Element_table.Add(new HorDesignElement());
                        row++;
                    }
                    Element_table[row][0] = 1;
                    Element_table[row][4] = R;
                    Element_table[row][5] = R;
                    Element_table[row][7] = turn_angle > 0 ? 1 : -1;
                    Element_table[row][8] = HY;
                    Element_table[row][9] = YH;
                    Element_table.Add(new HorDesignElement());
                    row++;
                    Element_table[row][0] = 2;
                    Element_table[row][4] = R;
                    Element_table[row][5] = 0;
                    Element_table[row][6] = A;
                    Element_table[row][7] = turn_angle > 0 ? 1 : -1;
                    Element_table[row][8] = YH;
                    Element_table[row][9] = HZ;
                    Element_table.Add(new HorDesignElement());
                    row++;
                    last_HZ = HZ;
                }
                Element_table[row][0] = 0;
                Element_table[row][1] = x_end;
                Element_table[row][2] = y_end;
                Element_table[row][3] = azimuth2;
                Element_table[row][8] = HZ;
                Element_table[row][9] = HZ + length2 - T;
                //起点线元
                x0 = JD_table[0][2];
                // Row 0's start is set last from the first point, possibly moved above, with its
                // azimuth toward the second point. Primary_point recomputes the starts of later
                // rows.
                y0 = JD_table[0][3];
                Element_table[0][1] = x0;
                Element_table[0][2] = y0;
                x1 = JD_table[1][2];
                y1 = JD_table[1][3];
                dx1 = x1 - x0;
                dy1 = y1 - y0;
                azimuth1 = Math.Atan2(dy1, dx1) * 180 / Math.PI;
                if (azimuth1 < 0) azimuth1 += 360;
                Element_table[0][3] = azimuth1;
            }
            else
            {
                // Two points: one straight whose mileages come from the two rows.
                Element_table.Add(new HorDesignElement());
                Element_table[0][0] = 0;
                double x0 = JD_table[0][2];
                double y0 = JD_table[0][3];
                Element_table[0][1] = x0;
                Element_table[0][2] = y0;
                double x1 = JD_table[1][2];
                double y1 = JD_table[1][3];
                double dx = x1 - x0;
                double dy = y1 - y0;
                azimuth1 = Math.Atan2(dy, dx) * 180 / Math.PI;
                if (azimuth1 < 0)
                {
                    azimuth1 += 360;
                }
                Element_table[0][3] = azimuth1;
                Element_table[0][8] = JD_table[0][1];
                Element_table[0][9] = JD_table[1][1];
            }
            return Element_table;
        }

        /// <summary>
        /// 交点表转换为线元表，前后缓和曲线长度可不相等
        /// </summary>
        /// <param name="JD_table"></param>
        /// <returns></returns>
        private static List<HorDesignElement> JD2Element_table(List<PointElement> JD_table)
        {
            // Conversion used by GetHorLine. Entering and leaving spirals may differ in length,
            // and straights, spirals or arcs no longer than eps are left out. The first row's
            // mileage sets the chainage of the alignment start.
            double x_end = 0;
            double y_end = 0;
            double ZH = 0;
            double azimuth1 = 0;
            double azimuth2 = 0;
            double HZ = 0;
            double length2 = 0;
            // eps = 0.001 decides which parts are long enough to become rows.
            double eps = 0.001;
            int row = 0;
            double last_HZ = JD_table[0][1];
            double last_T2 = 0;
            int JD_num = JD_table.Count;
            List<HorDesignElement> Element_table = new List<HorDesignElement>(JD_table.Count * 4);
            if (JD_num > 2)
            {
                double x0 = 0;
                double y0 = 0;
                double x1 = 0;
                double y1 = 0;
                double dx1 = 0;
                double dy1 = 0;
                Element_table.Add(new HorDesignElement());
                for (int i = 0; i < JD_num - 2; i++)
                {
                    x0 = JD_table[i][2];
                    y0 = JD_table[i][3];
                    x1 = JD_table[i + 1][2];
                    y1 = JD_table[i + 1][3];
                    double x2 = JD_table[i + 2][2];
                    double y2 = JD_table[i + 2][3];
                    double R = JD_table[i + 1][5];
                    dx1 = x1 - x0;
                    dy1 = y1 - y0;
                    azimuth1 = Math.Atan2(dy1, dx1) * 180 / Math.PI;
                    if (azimuth1 < 0)
                    {
                        azimuth1 += 360;
                    }
                    double length1 = Math.Sqrt(dx1 * dx1 + dy1 * dy1);
                    double dx2 = x2 - x1;
                    double dy2 = y2 - y1;
                    azimuth2 = Math.Atan2(dy2, dx2) * 180 / Math.PI;
                    if (azimuth2 < 0)
                    {
                        azimuth2 += 360;
                    }
                    length2 = Math.Sqrt(dx2 * dx2 + dy2 * dy2);
                    //转角
                    double turn_angle = azimuth1 - azimuth2;
                    // The turn angle is folded into −180…180 and is positive when the azimuth
                    // decreases, which becomes side 1.
                    if (turn_angle < -180)
                    {
                        turn_angle += 360;
                    }
                    else if (turn_angle > 180)
                    {
                        turn_angle -= 360;
                    }
                    double Ls1 = JD_table[i + 1][4];
                    double Ls2 = JD_table[i + 1][6];
                    //前缓和曲线切线增长值及内移值
                    double m1 = Ls1 / 2 - Math.Pow(Ls1, 3) / (240 * R * R);
                    // Entering and leaving spirals each get their own m and p. Example: 75 m at R
                    // = 800 gives m ≈ 37.4973 and p ≈ 0.2929.
                    double p1 = Math.Pow(Ls1, 2) / (24 * R) - Math.Pow(Ls1, 4) / (2688 * R * R * R);
                    //缓和曲线角
                    double beta1 = Ls1 * 90 / (R * Math.PI);
                    // Spiral angles in degrees, Ls·90/(R·π), which is Ls/(2R) in radians; 75 m at
                    // R = 800 gives ≈ 2.6857°. The circular arc covers whatever deflection is left
                    // after both spirals.
                    double beta2 = Ls2 * 90 / (R * Math.PI);
                    double circle_angle = Math.Abs(turn_angle) - beta1 - beta2;
                    // Total length: the arc of the remaining angle plus both spiral lengths.
                    double curve_length = circle_angle * R * Math.PI / 180 + Ls1 + Ls2;
                    //后缓和曲线切线增长值及内移值
                    double m2 = Ls2 / 2 - Math.Pow(Ls2, 3) / (240 * R * R);
                    double p2 = Math.Pow(Ls2, 2) / (24 * R) - Math.Pow(Ls2, 4) / (2688 * R * R * R);
                    //前后切线长
                    double T1 = m1 + (R + p1) * Math.Abs(Math.Tan(turn_angle / 2 * Math.PI / 180)) - (p1 - p2) / Math.Abs(Math.Sin(turn_angle * Math.PI / 180));
                    // Tangent lengths for unequal spirals: each side's m + (R + p)·tan(Δ/2),
                    // corrected by (p1 − p2)/sin Δ with opposite signs. With equal spirals the
                    // correction is zero and T1 = T2. With Δ = 0 the correction divides by zero.
                    double T2 = m2 + (R + p2) * Math.Abs(Math.Tan(turn_angle / 2 * Math.PI / 180)) + (p1 - p2) / Math.Abs(Math.Sin(turn_angle * Math.PI / 180));
                    // The straight before this curve uses the previous curve's leaving tangent
                    // last_T2 and this curve's entering tangent T1.
                    double straight_length = length1 - T1 - last_T2;
                    ZH = last_HZ + straight_length;
                    HZ = ZH + curve_length;
                    double HY = ZH + Ls1;
                    double YH = ZH + curve_length - Ls2;
                    double A1 = Math.Sqrt(Ls1 * R);
                    double A2 = Math.Sqrt(Ls2 * R);
                    //直线段长度不足时，修正起点坐标
                    if (straight_length < 0 && i == 0)
                    {
                        // Only for the first curve: if the opening straight would be negative, the
                        // first point moves back to T1 before the intersection point along the
                        // incoming tangent. This changes the caller's JD_table row, and row 0
                        // takes its start from it at the end.
                        double x_start = x1 - T1 * Math.Cos(azimuth1 * Math.PI / 180);
                        double y_start = y1 - T1 * Math.Sin(azimuth1 * Math.PI / 180);
                        JD_table[0][2] = x_start;
                        JD_table[0][3] = y_start;
                    }
                    // Leaving tangent point, T2 past the intersection point along the outgoing
                    // azimuth. Only the last value is used, as the closing straight's start.
                    x_end = x1 + T2 * Math.Cos(azimuth2 * Math.PI / 180);
                    y_end = y1 + T2 * Math.Sin(azimuth2 * Math.PI / 180);
                    last_T2 = T2;
                    //直线
                    if (ZH - last_HZ > eps)
                    {
                        // Each part is written only when longer than eps. A curve without spirals
                        // yields a single arc row, and intersection points whose tangents meet
                        // yield no straight between them.
                        Element_table[row][0] = 0;
                        Element_table[row][1] = x0;
                        Element_table[row][2] = y0;
                        Element_table[row][3] = azimuth1;
                        Element_table[row][8] = last_HZ;
                        Element_table[row][9] = ZH;
                        Element_table.Add(new HorDesignElement());
                        row++;
                    }
                    //前缓和曲线
                    if (Ls1 > eps)
                    {
                        Element_table[row][0] = 2;
                        Element_table[row][4] = 0;
                        Element_table[row][5] = R;
                        Element_table[row][6] = A1;
                        // Side 1 for a positive turn angle and −1 otherwise, including a zero
                        // turn.
                        Element_table[row][7] = turn_angle > 0 ? 1 : -1;
                        Element_table[row][8] = ZH;
                        Element_table[row][9] = HY;
                        Element_table.Add(new HorDesignElement());
                        row++;
                    }
                    //圆曲线
                    if (YH - HY > eps)
                    {
                        // The arc is written only when the spirals leave some circular length.
                        Element_table[row][0] = 1;
                        Element_table[row][4] = R;
                        Element_table[row][5] = R;
                        Element_table[row][7] = turn_angle > 0 ? 1 : -1;
                        Element_table[row][8] = HY;
                        Element_table[row][9] = YH;
                        Element_table.Add(new HorDesignElement());
                        row++;
                    }
                    //后缓和曲线
                    if (Ls2 > eps)
                    {
                        Element_table[row][0] = 2;
                        Element_table[row][4] = R;
                        Element_table[row][5] = 0;
                        Element_table[row][6] = A2;
                        Element_table[row][7] = turn_angle > 0 ? 1 : -1;
                        Element_table[row][8] = YH;
                        Element_table[row][9] = HZ;
                        Element_table.Add(new HorDesignElement());
                        row++;
                    }
                    // The next straight is measured from this curve's end mileage.
                    last_HZ = HZ;
                }
                //终点直线
                double end_mileage = HZ + length2 - last_T2;
                // Closing straight: the last leg length minus the last leaving tangent, written
                // only if longer than eps.
                if (end_mileage - HZ > eps)
                {
                    Element_table[row][0] = 0;
                    Element_table[row][1] = x_end;
                    Element_table[row][2] = y_end;
                    Element_table[row][3] = azimuth2;
                    Element_table[row][8] = HZ;
                    Element_table[row][9] = end_mileage;
                    Element_table.Add(new HorDesignElement());
                    row++;
                }
                //起点线元
                x0 = JD_table[0][2];
                // Row 0's start comes from the first point, which may have been moved above, with
                // its azimuth toward the second point; Primary_point recomputes the starts of
                // later rows.
                y0 = JD_table[0][3];
                Element_table[0][1] = x0;
                Element_table[0][2] = y0;
                x1 = JD_table[1][2];
                y1 = JD_table[1][3];
                dx1 = x1 - x0;
                dy1 = y1 - y0;
                azimuth1 = Math.Atan2(dy1, dx1) * 180 / Math.PI;
                if (azimuth1 < 0) azimuth1 += 360;
                Element_table[0][3] = azimuth1;
            }
            else if (JD_num == 2)
            {
                // Two points: one straight between them, with both mileages taken from the rows. A
                // single point leaves the list empty.
                Element_table.Add(new HorDesignElement());
                Element_table[0][0] = 0;
                double x0 = JD_table[0][2];
                double y0 = JD_table[0][3];
                Element_table[0][1] = x0;
                Element_table[0][2] = y0;
                double x1 = JD_table[1][2];
                double y1 = JD_table[1][3];
                double dx = x1 - x0;
                double dy = y1 - y0;
                azimuth1 = Math.Atan2(dy, dx) * 180 / Math.PI;
                if (azimuth1 < 0)
                {
                    azimuth1 += 360;
                }
                Element_table[0][3] = azimuth1;
                Element_table[0][8] = JD_table[0][1];
                Element_table[0][9] = JD_table[1][1];
            }
            return Element_table;
        }

        /// <summary>
        /// 缓和曲线线元计算平面坐标
        /// </summary>
        internal static RoadXYPoint getHorPoint(this HorEaseCurve line_segment_i, double mileage)
        {
            // Evaluates a transition at a mileage. The absolute value is used because a negative
            // sign only marks the repeated chainage after a broken chain. The distance into the
            // element is measured from its start mileage [8], and the mileage is not range-checked
            // here.
            double mileageAbs = Math.Abs(mileage);
            double a0 = line_segment_i[3];
            double LR_direction = line_segment_i[7];
            double R1 = line_segment_i[4];
            double R2 = line_segment_i[5];
            double A = line_segment_i[6];
            double length_Ease_curve = line_segment_i[9] - line_segment_i[8];
            // Distance from the element start; with the rows Primary_point writes, this stays
            // within 0 to the element length whenever the mileage lies in the element.
            double length_i_ZH = mileageAbs - line_segment_i[8];
            if (R1 == 0)
            {
                R1 = double.PositiveInfinity;
            }
            if (R2 == 0)
            {
                R2 = double.PositiveInfinity;
            }
            double x0 = line_segment_i[1];
            double y0 = line_segment_i[2];
            double xi_Base, yi_Base, ai;
            Ease_curve(x0, y0, a0, (int)LR_direction, A, length_Ease_curve, R1, R2, length_i_ZH, out xi_Base, out yi_Base, out ai);
            return new RoadXYPoint(xi_Base, yi_Base) { TangentAzimuth = ai };
        }

        /// <summary>
        /// 圆曲线线元计算平面坐标
        /// </summary>
        internal static RoadXYPoint getHorPoint(this HorRoundCurve line_segment_i, double mileage)
        {
            // Evaluates an arc at a mileage, measuring the arc length from the element's start
            // mileage; round_curve supplies the point and the turned tangent azimuth.
            double mileageAbs = Math.Abs(mileage);
            double x0 = line_segment_i[1];
            double y0 = line_segment_i[2];
            double a0 = line_segment_i[3];
            double LR_direction = line_segment_i[7];
            double R = line_segment_i[4];
            double length_i_HY = mileageAbs - line_segment_i[8];
            double xi_Base, yi_Base, ai;
            round_curve(x0, y0, a0, (int)LR_direction, R, length_i_HY, out xi_Base, out yi_Base, out ai);
            return new RoadXYPoint(xi_Base, yi_Base) { TangentAzimuth = ai };
        }

        /// <summary>
        /// 直线线元计算平面坐标
        /// </summary>
        internal static RoadXYPoint getHorPoint(this HorStraightLine line_segment_i, double mileage)
        {
            // Evaluates a straight at a mileage; the tangent azimuth is the element's own,
            // unchanged along it.
            double mileageAbs = Math.Abs(mileage);
            double length_i_0 = mileageAbs - line_segment_i[8];
            double x0 = line_segment_i[1];
            double y0 = line_segment_i[2];
            double a0 = line_segment_i[3];
            double xi, yi;
            straight_line_xy(x0, y0, a0, length_i_0, out xi, out yi);
            return new RoadXYPoint(xi, yi) { TangentAzimuth = a0 };
        }

        /// <summary>
        /// 计算超欠挖
        /// </summary>
        public static TunnelSectionDiff Over_excavation(double y, double h, List<BaseTunnelSectionComponent> section_Elenment)
        {
            // Returns the deviation from the first section component that accepts the point; each
            // component runs its own in-section test inside GetTurnSectionDiff.
            foreach (var component in section_Elenment)
            {
                var diff = component.GetTurnSectionDiff(y, h);
                if (diff != null)
                {
                    return diff;
                }
            }
            // If no component accepts the point, the result has zero length difference and zero
            // angle, with the design position equal to the measured one.
            return new TunnelSectionDiff() { MeasureH = h, DesignY = y, DesignH = h, MeasureY = y, LenghtDiff = 0, Angle = 0 };
        }

        /// <summary>
        /// 获取隧道中心线平面偏移量
        /// </summary>
        internal static double tunel_bias_get(this List<TunnelBiasShift> Tunnel_Bias_table, double mileage)
        {
            // Shift rows: [0] offset, [1] ramp-in length, [2] ramp-out length, [3] start mileage,
            // [4] end mileage. The first row whose range contains the mileage wins, and offsets
            // ramp linearly over the in and out lengths. Example: offset 0.0985, ramp-in 75 from
            // 10173.897; at 10203.897 the offset is 0.0985·30/75 = 0.0394. With no matching row
            // the offset is 0.
            double bias = 0;
            double mileageAbs = Math.Abs(mileage);
            for (int i = 0; i < Tunnel_Bias_table.Count; i++)
            {
                var shift = Tunnel_Bias_table[i];
                if (shift.IsMileageInRange(mileage, IsUseNextWhileBreak(mileage)))
                {
                    double length_start = mileageAbs - Tunnel_Bias_table[i][3];
                    double length_end = Tunnel_Bias_table[i][4] - mileageAbs;
                    bias = Tunnel_Bias_table[i][0];
                    //缓和曲线段内线性过渡
                    if (length_start < Tunnel_Bias_table[i][1])
                    {
                        // A ramp length of 0 never enters this branch for a point inside the
                        // range, so no division by zero occurs there.
                        bias = Tunnel_Bias_table[i][0] * length_start / Tunnel_Bias_table[i][1];
                    }
                    // When the point is within both ramps, the ramp-out value replaces the ramp-in
                    // one.
                    if (length_end < Tunnel_Bias_table[i][2])
                    {
                        bias = Tunnel_Bias_table[i][0] * length_end / Tunnel_Bias_table[i][2];
                    }
                    break;
                }
            }
            return bias;
        }

        /// <summary>
        /// 获取隧道中心线高程偏移量
        /// </summary>
        internal static double tunel_h_get(this List<TunnelHShift> Tunnel_Bias_table, double mileage)
        {
            // Uses the same range test as the offset lookup but does not stop at the first match:
            // the last matching row wins, and no ramp is applied.
            double h = 0;
            for (int i = 0; i < Tunnel_Bias_table.Count; i++)
            {
                var shift = Tunnel_Bias_table[i];
                if (shift.IsMileageInRange(mileage, IsUseNextWhileBreak(mileage)))
                {
                    // Only column 0 of the row is read; its ramp columns play no part here.
                    h = shift[0];
                }
            }
            return h;
        }

        /// <summary>
        /// Angular-range test for an arc component. The direction from the centre ([1], [2]) to the
        /// point is expressed as dh/dy and must lie between the end slope [6] and the start slope
        /// [5].
        /// </summary>
        internal static bool isCoordInSection(this TunnelSectionCircleComponent section_Elenment, double y, double h)
        {
            double y_center = section_Elenment[1];
            double h_center = section_Elenment[2];
            double start_slope = section_Elenment[5];
            double stop_slope = section_Elenment[6];
            double dy = y - y_center;
            double dh = h - h_center;
            double slope;
            // Vertical directions have no finite slope: straight up (dy = 0, dh > 0) maps to −∞,
            // and straight down or the centre itself to +∞. Example: dy = 1, dh = −2 gives −2.
            if (dy == 0 && dh <= 0)
            {
                slope = double.PositiveInfinity;
            }
            else if (dy == 0 && dh > 0)
            {
                slope = double.NegativeInfinity;
            }
            else
            {
                slope = dh / dy;
            }
            return slope <= start_slope && slope >= stop_slope;
        }

        /// <summary>
        /// Radial deviation from the arc: positive outside the circle and negative inside. The
        /// design point is the radial projection onto the circle. Example: centre (0, 0), R = 2.75,
        /// point (0, 3) gives 0.25 with foot (0, 2.75), and Atan2 of the direction from the point
        /// to the foot gives 180°.
        /// </summary>
        internal static TunnelSectionDiff getTurnSectionDiff(this TunnelSectionCircleComponent section_Elenment, double y, double h)
        {
            if (!section_Elenment.IsCoordInSection(y, h))
            {
                return null;
            }
            double y_center = section_Elenment[1];
            double h_center = section_Elenment[2];
            double R = section_Elenment[7];
            double dy = y - y_center;
            double dh = h - h_center;
            double dist = Math.Sqrt(dy * dy + dh * dh);
            // Distance from the centre minus the radius, so the sign shows which side of the
            // design circle the point is on.
            double length_diff = dist - R;
            double y_foot = y_center + R * dy / dist;
            double h_foot = h_center + R * dh / dist;
            // Angle is the direction from the measured point to its foot, measured from the h axis
            // toward y and passed through CastAzimuth.
            return new TunnelSectionDiff() { MeasureY = y, MeasureH = h, DesignY = y_foot, DesignH = h_foot, LenghtDiff = length_diff, Angle = AngCoordCaculater.CastAzimuth(MathTool.RadToDeg(Math.Atan2(y_foot - y, h_foot - h))) };
        }

        /// <summary>
        /// A line component is stored as A·y + B·h + C = 0 together with its end points. The point
        /// passes if the foot of its perpendicular lies in the bounding box of the two ends, so a
        /// point beyond either end is rejected.
        /// </summary>
        internal static bool isCoordInSection(this TunnelSectionStraightComponent section_Elenment, double y, double h)
        {
            double A = section_Elenment[5];
            double B = section_Elenment[6];
            double C = section_Elenment[7];
            double y_start = section_Elenment[1];
            double h_start = section_Elenment[2];
            double y_stop = section_Elenment[3];
            double h_stop = section_Elenment[4];
            //垂足坐标
            double y_foot = (y * B * B - A * B * h - A * C) / (A * A + B * B);
            // Closed-form foot of the perpendicular from (y, h). A and B are both zero only for a
            // zero-length segment, which makes the divisor zero.
            double h_foot = (h * A * A - A * B * y - B * C) / (A * A + B * B);
            double y_min = Math.Min(y_start, y_stop);
            double y_max = Math.Max(y_start, y_stop);
            double h_min = Math.Min(h_start, h_stop);
            double h_max = Math.Max(h_start, h_stop);
            // For a horizontal or vertical segment, the box is flat in one axis and the foot lies
            // exactly on it, so the other axis decides.
            return y_foot >= y_min && y_foot <= y_max && h_foot >= h_min && h_foot <= h_max;
        }

        /// <summary>
        /// Signed perpendicular distance: positive when the foot is at least as close to the
        /// section origin (0, 0) as the point, negative otherwise. Example: line h = −2 (A = 0, B =
        /// −2, C = −4) and point (0, −2.1) give foot (0, −2) and +0.1.
        /// </summary>
        internal static TunnelSectionDiff getTurnSectionDiff(this TunnelSectionStraightComponent section_Elenment, double y, double h)
        {
            if (!section_Elenment.IsCoordInSection(y, h))
            {
                return null;
            }
            double A = section_Elenment[5];
            double B = section_Elenment[6];
            double C = section_Elenment[7];
            double y_foot = (y * B * B - A * B * h - A * C) / (A * A + B * B);
            double h_foot = (h * A * A - A * B * y - B * C) / (A * A + B * B);
            double dist = Math.Sqrt((y_foot - y) * (y_foot - y) + (h_foot - h) * (h_foot - h));
            double length_diff = 0;
            // Comparing distances from the origin gives the same outward-positive sign convention
            // as the arc deviation.
            if (Math.Sqrt(y_foot * y_foot + h_foot * h_foot) <= Math.Sqrt(y * y + h * h))
            {
                length_diff = dist;
            }
            else
            {
                length_diff = -dist;
            }
            return new TunnelSectionDiff() { MeasureH = h, DesignY = y_foot, DesignH = h_foot, MeasureY = y, LenghtDiff = length_diff, Angle = AngCoordCaculater.CastAzimuth(MathTool.RadToDeg(Math.Atan2(y_foot - y, h_foot - h))) };
        }

        /// <summary>
        /// 根据里程偏距计算平面坐标
        /// </summary>
        public static RoadXYPoint line_Bias(double Mileage, double Bias, List<BaseHorLine> baseHorLines)
        {
            // Finds the element containing the mileage, passing IsUseNextWhileBreak so that a
            // negative mileage selects by its broken-chain meaning. It throws if no element
            // contains the mileage.
            BaseHorLine line = null;
            foreach (var item in baseHorLines)
            {
                // The first element in list order that reports the mileage in range is taken.
                if (item.IsMileageInRange(Mileage, IsUseNextWhileBreak(Mileage)))
                {
                    line = item;
                    break;
                }
            }
            if (line == null)
            {
                throw new Exception("错误发生在line_Bias，里程不在设计曲线范围内");
            }
            var lines = baseHorLines;
            double start_mileage = line[8];
            double end_mileage = line[9];
            // The element's start and end are evaluated only to check that both resolve through
            // line_compute; a null at either end throws.
            var start_pt = line_compute(start_mileage, lines);
            var end_pt = line_compute(end_mileage, lines);
            if (start_pt == null || end_pt == null)
            {
                throw new Exception("错误发生在line_Bias，可能是里程参数不对");
            }
            var pt = line_compute(Mileage, lines);
            if (pt == null)
            {
                throw new Exception("错误发生在line_Bias，可能是里程参数不对");
            }
            double xi = pt.X;
            double yi = pt.Y;
            double ai = pt.TangentAzimuth;
            // The offset is applied along azimuth + 90°, which is the side xy2Mileage reports as a
            // positive Bias. a_bias is wrapped only when it reaches 360, which is enough for an
            // azimuth already within 0–360.
            double a_bias = ai + 90;
            if (a_bias >= 360)
            {
                a_bias -= 360;
            }
            xi += Bias * Math.Cos(a_bias * Math.PI / 180);
            yi += Bias * Math.Sin(a_bias * Math.PI / 180);
            return new RoadXYPoint(xi, yi) { TangentAzimuth = ai };
        }

        /// <summary>
        /// 根据里程偏距计算三维坐标
        /// </summary>
        public static RoadXYZPoint line_xyz(double mileage, double bias, RoadLineDesign roadLineDesign)
        {
            // Computes the plane position and the elevation independently, so one failure does not
            // hide the other. Each failure is recorded as a flag and an exception instead of being
            // thrown.
            bool isNEAvaliable = true;
            RoadXYPoint xy = null;
            Exception neException = null;
            try
            {
                xy = line_Bias(mileage, bias, roadLineDesign.HorLines);
            }
            catch (Exception ex)
            {
                isNEAvaliable = false;
                neException = ex;
            }
            double h = 0;
            bool isHAvaliable = true;
            Exception hException = null;
            try
            {
                h = GetH(mileage, bias, roadLineDesign.VerLines, roadLineDesign.VerCorrections);
            }
            catch (Exception ex)
            {
                isHAvaliable = false;
                hException = ex;
                if (isNEAvaliable)
                {
                    // When only the elevation fails, its message carries the plane result; the
                    // plane message below likewise carries the elevation, so the caller sees what
                    // was still computed.
                    hException = new Exception($"平面计算可用，(N/E) = ({xy.N:F4}, {xy.E:F4})，高程计算不可用，内部错误：{ex.Message}");
                }
            }
            if (isHAvaliable && neException != null)
            {
                neException = new Exception($"高程计算可用，Z = {h:F4}，屏幕计算不可用，内部错误：{neException.Message}");
            }
            // xy is null when the plane step failed; the flags tell the caller which parts of the
            // point are valid.
            return new RoadXYZPoint(xy, h) { IsHAvaliable = isHAvaliable, IsNEAvaliable = isNEAvaliable, NeException = neException, HException = hException };
        }

        /// <summary>
        /// 直线段计算坐标xy
        /// </summary>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="a0"></param>
        /// <param name="length_i_0"></param>
        /// <param name="xi"></param>
        /// <param name="yi"></param>
        private static void straight_line_xy(double x0, double y0, double a0, double length_i_0, out double xi, out double yi)
        {
            // Example: a0 = 90° and length 10 move (x0, y0) to (x0, y0 + 10), apart from rounding
            // in the cosine.
            double ajoin = a0 * Math.PI / 180;
            xi = x0 + length_i_0 * Math.Cos(ajoin);
            yi = y0 + length_i_0 * Math.Sin(ajoin);
        }

        /// <summary>
        /// 圆曲线段计算坐标
        /// </summary>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="a0"></param>
        /// <param name="LR_direction"></param>
        /// <param name="R"></param>
        /// <param name="length_i_HY"></param>
        /// <param name="xi_Base"></param>
        /// <param name="yi_Base"></param>
        /// <param name="ai"></param>
        private static void round_curve(double x0, double y0, double a0, int LR_direction, double R, double length_i_HY, out double xi_Base, out double yi_Base, out double ai)
        {
            //求圆弧角
            double qj = (length_i_HY / R) * (180 / Math.PI);

            // 求方位角
            ai = a0 - qj * LR_direction;
            // The arc's central angle L/R in degrees is subtracted from the azimuth for side 1 and
            // added for −1, then wrapped once into 0–360.
            if (ai < 0)
            {
                ai = ai + 360;
            }
            else if (ai > 360)
            {
                ai = ai - 360;
            }

            //更新增加行数及对应的坐标信息
            double qjjun = qj * Math.PI / 180;
            // Local point on the arc: R·sin θ along the start tangent and R(1 − cos θ) toward the
            // centre.
            double x_R = R * Math.Sin(qjjun);
            double y_R = R - R * Math.Cos(qjjun);


            double ajoin = a0 * Math.PI / 180;
            // Sk maps local (x, y) to world coordinates as start + x·(cos a0, sin a0) + y·LR·(sin
            // a0, −cos a0); the second direction is a0 − 90°, so side 1 bends the way its azimuth
            // turns. Example: R = 100, a quarter arc, a0 = 0, side 1 ends at (x0 + 100, y0 − 100)
            // with azimuth 270°.
            double[,] Sk =
                    {   { Math.Cos(ajoin), LR_direction*Math.Sin(ajoin), x0 },
                        { Math.Sin(ajoin), -LR_direction*Math.Cos(ajoin), y0 },
                        {0,0,1} };
            double[] p = new double[3];

            // Multiplies Sk by the homogeneous vector (x_R, y_R, 1); p starts at zero from the
            // array allocation, and only its first two entries are used.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    p[i] += Sk[i, j] * (j == 0 ? x_R : j == 1 ? y_R : 1);
                }
            }
            xi_Base = p[0]; yi_Base = p[1];
        }

        /// <summary>
        /// ZH或HZ点计算坐标
        /// </summary>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="a0"></param>
        /// <param name="LR_direction"></param>
        /// <param name="A"></param>
        /// <param name="length_Ease_curve"></param>
        /// <param name="R1"></param>
        /// <param name="R2"></param>
        /// <param name="length_i_ZH"></param>
        /// <param name="xi_Base"></param>
        /// <param name="yi_Base"></param>
        /// <param name="ai"></param>
        private static void Ease_curve_(double x0, double y0, double a0, int LR_direction, double A, double length_Ease_curve, double R1, double R2, double length_i_ZH, out double xi_Base, out double yi_Base, out double ai)
        {
            // Transition evaluation measured from the start radius R1, with 0 again meaning a
            // straight. The deflection used below is l/R1 + l²/(2A²), the turn of a spiral that
            // starts at curvature 1/R1 and grows along the element.
            if (R1 == 0)
            {
                R1 = double.PositiveInfinity;
            }
            if (R2 == 0)
            {
                R2 = double.PositiveInfinity;
            }
            // Ls is the distance from the zero-curvature origin to where the radius equals R1; for
            // an entering spiral it is 0.
            double Ls = Math.Pow(A, 2) / R1;

            //假如是ZH或者HZ 反算的时候，大R要在求缓和曲线终点的时候换成小R值，小R值换成大R
            int LDirect_R = 1;
            // When the radius grows along the element, the radii and the side are swapped. A
            // replacement start point is then computed from the spiral point at length Ls, rotated
            // to a0 plus its spiral angle. LDirect_R = −1 turns the final frame by 180°.
            if (R1 < R2)
            {
                LDirect_R = -1;
                LR_direction = -LR_direction;
                double R = R1;
                R1 = R2;
                R2 = R;

                //X0，Y0是最后的结果，X0_，Y0_临时下个缓和曲线的起点不是上个缓和曲线的起点
                double x0_ = x0;
                double y0_ = y0;
                double xi_BaseHZ_ = Ls - Math.Pow(Ls, 3) / (40 * Math.Pow(R2, 2)) + Math.Pow(Ls, 5) / (3456 * Math.Pow(R2, 4)) - Math.Pow(Ls, 7) / (599040 * Math.Pow(R2, 6));
                double yi_BaseHZ_ = Math.Pow(Ls, 2) / (6 * R2) - Math.Pow(Ls, 4) / (336 * Math.Pow(R2, 3)) + Math.Pow(Ls, 6) / (42240 * Math.Pow(R2, 5));
                double a0_1 = LR_direction * ((Math.Pow(Ls, 2) / (2 * Math.Pow(A, 2))) * (180 / Math.PI));
                a0 = a0 + a0_1;
                double a0t2 = a0 * Math.PI / 180;
                double[,] Matrix0 =
                    { { Math.Cos(a0t2), LR_direction*Math.Sin(a0t2), x0_ },
                {Math.Sin(a0t2), -LR_direction*Math.Cos(a0t2), y0_ },
                { 0, 0,  1} };
                double[] p = new double[] { Matrix0[0, 0] * xi_BaseHZ_ + Matrix0[0, 1] * yi_BaseHZ_ + Matrix0[0, 2], Matrix0[1, 0] * xi_BaseHZ_ + Matrix0[1, 1] * yi_BaseHZ_ + Matrix0[1, 2], Matrix0[2, 0] * xi_BaseHZ_ + Matrix0[2, 1] * yi_BaseHZ_ + Matrix0[2, 2] };
                x0 = p[0];
                y0 = p[1];
                // The distance is then counted back from the element's far end.
                length_i_ZH = length_Ease_curve - length_i_ZH;
                Ls = Math.Pow(A, 2) / R1;
            }

            // 求出新坐标
            double length = length_i_ZH + Ls;
            // Deflection in degrees for the requested distance; the resulting azimuth is not
            // wrapped into 0–360 here.
            double alpha = ((length_i_ZH / R1) + (Math.Pow(length_i_ZH, 2) / (2 * Math.Pow(A, 2)))) * (180 / Math.PI);
            ai = a0 - LR_direction * alpha;

            // 更新缓和曲线终点的坐标参数
            double Ls_update = Math.Pow(A, 2) / length;
            double x1_ = length - Math.Pow(length, 3) / (40 * Math.Pow(Ls_update, 2)) + Math.Pow(length, 5) / (3456 * Math.Pow(Ls_update, 4)) - Math.Pow(length, 7) / (599040 * Math.Pow(Ls_update, 6));
            double y1_ = Math.Pow(length, 2) / (6 * Ls_update) - Math.Pow(length, 4) / (336 * Math.Pow(Ls_update, 3)) + Math.Pow(length, 6) / (42240 * Math.Pow(Ls_update, 5));

            // ZH到新点的计算坐标
            double rotateZH = a0 * Math.PI / 180;
            // Rotates the origin-frame point to a0, with the side sign applied to the y column,
            // and moves it onto (x0, y0); LDirect_R = −1 negates both axes.
            double[,] Matrix = {{LDirect_R*Math.Cos(rotateZH), LDirect_R*LR_direction* Math.Sin(rotateZH), x0},  //		K=-1表示在ZH或者HZ的20m缓和曲线段
                            {LDirect_R* Math.Sin(rotateZH), -LDirect_R*LR_direction*Math.Cos(rotateZH), y0},  //		K=1表示过ZH或者HZ点后20m缓和曲线段，坐标继续计算
                            { 0, 0 ,1} };
            double[] p0 = new double[]
            {Matrix[0,0]*x1_+Matrix[0,1]*y1_+Matrix[0,2],

                Matrix[1,0]*x1_+Matrix[1,1]*y1_+Matrix[1,2],



                Matrix[2,0]*x1_+Matrix[2,1]*y1_+Matrix[2,2],};
            xi_Base = p0[0];
            yi_Base = p0[1];
        }


        /// <summary>
        /// 获取平面坐标,不考虑高程
        /// </summary>
        /// <param name="mileage"></param>
        /// <returns></returns>
        public static CommonExecuteResult<RoadXYPoint> GetXYPoint(double mileage, List<BaseHorLine> horlines)
        {
            try
            {
                // Passes line_compute's result, which is null when no element covers the mileage,
                // to ToExecuteResult. Exceptions become a failed result carrying the exception.
                return line_compute(mileage, horlines).ToExecuteResult();
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult<RoadXYPoint>(ex);
            }
        }

        /// <summary>
        /// 获取平面坐标,不考虑高程
        /// </summary>
        /// <param name="mileage"></param>
        /// <returns></returns>
        public static CommonExecuteResult<RoadXYPoint> GetXYPoint(double mileage, double bias, List<BaseHorLine> horlines)
        {
            try
            {
                // line_Bias throws when the mileage is outside the design, and the catch turns
                // that into a failed result carrying the exception.
                return line_Bias(mileage, bias, horlines).ToExecuteResult();
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult<RoadXYPoint>(ex);
            }
        }

        /// <summary>
        /// 获取里程偏距所对应的坐标
        /// </summary>
        /// <param name="mileage"></param>
        /// <param name="bias"></param>
        /// <param name="roadLineDesign"></param>
        /// <returns></returns>
        public static CommonExecuteResult<RoadXYZPoint> GetXYZPoint(this RoadLineDesign roadLineDesign, double mileage, double bias)
        {
            // Extension form that forwards to the static overload with the same arguments.
            return GetXYZPoint(mileage, bias, roadLineDesign);
        }

        /// <summary>
        /// 获取里程偏距所对应的坐标
        /// </summary>
        /// <param name="mileage"></param>
        /// <param name="bias"></param>
        /// <param name="roadLineDesign"></param>
        /// <returns></returns>
        public static CommonExecuteResult<RoadXYZPoint> GetXYZPoint(double mileage, double bias, RoadLineDesign roadLineDesign)
        {
            try
            {
                // line_xyz does not throw for missing plane or elevation results. Its flags become
                // a failed result here, with the plane exception taking precedence when both fail,
                // while the partial point is still attached as content.
                var pt = line_xyz(mileage, bias, roadLineDesign);
                if (!pt.IsNEAvaliable || !pt.IsHAvaliable)
                {
                    // Content stays set on the failed result, so a caller can still read whichever
                    // half was computed.
                    return new CommonExecuteResult<RoadXYZPoint>(pt) { IsSuccess = false, InnerException = !pt.IsNEAvaliable ? pt.NeException : pt.HException };
                }
                else
                {
                    return new CommonExecuteResult<RoadXYZPoint>(pt);
                }
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult<RoadXYZPoint>(ex);
            }
        }

        /// <summary>
        /// 获取投影点里程及偏距
        /// </summary>
        /// <param name="xy"></param>
        /// <param name="horlines"></param>
        /// <returns></returns>
        public static CommonExecuteResult<MileageBias> GetMileageBias(NE xy, List<BaseHorLine> horlines)
        {
            try
            {
                // xy2Mileage signals failure by returning null with a message, which becomes a
                // failed result. Exceptions thrown during the iteration are caught below.
                var bias = xy2Mileage(xy.X, xy.Y, horlines, out string errorMsg);
                if (bias == null)
                {
                    return new CommonExecuteResult<MileageBias>(new Exception(errorMsg));
                }
                else
                {
                    return bias.ToExecuteResult();
                }
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult<MileageBias>(ex);
            }
        }

        /// <summary>
        /// 获取投影点里程及偏距
        /// </summary>
        /// <param name="xyz"></param>
        /// <param name="roadLineDesign"></param>
        /// <returns></returns>
        public static CommonExecuteResult<MileageBiasdH> GetMileageBias(NEZ xyz, RoadLineDesign roadLineDesign)
        {
            // Projects the measured point onto the plane alignment and evaluates the design
            // elevation at that mileage and offset (profile plus corrections). It returns the
            // height difference, measured minus design, with the tangent azimuth.
            var r1 = GetMileageBias(xyz, roadLineDesign.HorLines);
            if (!r1.IsSuccess || r1.Content == null)
            {
                return new CommonExecuteResult<MileageBiasdH>(r1.InnerException);
            }
            var rmb = r1.Content;
            var r2 = GetXYZPoint(rmb.Mileage, rmb.Bias, roadLineDesign);
            if (!r2.IsSuccess)
            {
                return new CommonExecuteResult<MileageBiasdH>(r2.InnerException);
            }
            var p = r2.Content;
            // dh is positive when the measured point lies above the design elevation.
            var dh = xyz.Z - p.H;
            var result = new MileageBiasdH(rmb, dh, p.TangentAzimuth);
            return new CommonExecuteResult<MileageBiasdH>(result);
        }

        /// <summary>
        /// Full horizontal build: intersection points to element rows, then chaining, broken-chain
        /// splits and linking. Returns the lines, the rows before splitting and the rows after.
        /// JD2Element_table may move the first point row.
        /// </summary>
        internal static (List<BaseHorLine> PrimaryLines,List<HorDesignElement> Design, List<HorDesignElement> DesignJD) GetHorLine(List<PointElement> pointElements, List<BrokenLinkElement> brokenLinkElements)
        {
            //将坐标数据换成要素数据
            var HDesign = JD2Element_table(pointElements);

            //去断链
            var (PrimaryLines, JDElement_table) = Primary_point(HDesign, brokenLinkElements);

            return (PrimaryLines, HDesign, JDElement_table);
        }

        /// <summary>
        /// 获取左右侧边线线元，用于获取隧道底部高度、边线宽度等
        /// </summary>
        /// <returns></returns>
        public static List<BaseTunnelSectionComponent> GetSectionComponents(List<TunnelSectionDesignElement> Tunnel_Elenment_L, List<TunnelSectionDesignElement> Tunnel_Elenment_R)
        {
            // Right-side components are built directly and left-side ones by mirroring; the left
            // rows passed in are changed in the process.
            return pre_Tunnel_Elenment(Tunnel_Elenment_L, Tunnel_Elenment_R);
        }

        /// <summary>
        /// Extension entry point for segment attitude; Segment_stance reports projection failures
        /// as failed results.
        /// </summary>
        public static CommonExecuteResult<SegmentAtt> GetSegmentAtt(this SegmentAttAPIConfig segmentAttAPIConfig, NEZ pt)
        {
            return Segment_stance(pt, segmentAttAPIConfig);
        }

        /// <summary>
        /// Any exception from projection, profile lookup, shift tables or components becomes a
        /// failed result.
        /// </summary>
        public static CommonExecuteResult<TunnelSectionDiff> GetOverExcavation(NEZ pt, RoadLineDesign roadLineDesign, TunnelShifts tunnelShifts, List<BaseTunnelSectionComponent> section_Elenment)
        {
            try
            {
                return xyz2Over_excavation(pt, roadLineDesign, tunnelShifts, section_Elenment);
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult<TunnelSectionDiff>(ex);
            }
        }

        /// <summary>
        /// A negative mileage marks the second occurrence of a chainage repeated at a broken chain.
        /// Range checks receive true for such mileages as their second argument.
        /// </summary>
        public static bool IsUseNextWhileBreak(double mileage) => mileage < 0;


        /// <summary>
        /// Parses split columns into an array of length expectLen. Missing trailing columns stay 0,
        /// empty columns read as 0, and any non-numeric column returns null. More columns than
        /// expectLen throw IndexOutOfRangeException. Example: expectLen 5 with "1", "", "3" gives
        /// [1, 0, 3, 0, 0].
        /// </summary>
        internal static double[] CommonGetArray(int expectLen, string[] columns)
        {
            var nums = new double[expectLen];
            for (int i = 0; i < columns.Length; i++)
            {
                nums[i] = 0;
                if (!tryParse(columns[i].Trim(), out double value))
                {
                    return null;
                }
                nums[i] = value;
            }
            return nums;
        }

        /// <summary>
        /// True for any parsable number and for an empty or whitespace-only string, which yields 0.
        /// False only for non-empty text that does not parse. A null string throws at Trim.
        /// </summary>
        internal static bool tryParse(string str, out double value)
        {
            value = 0;
            if (!double.TryParse(str.Trim(), out value))
            {
                if (!string.IsNullOrEmpty(str))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads name = value pairs into a dictionary. A later duplicate overwrites an earlier one,
        /// and lines whose value does not parse or that lack exactly one '=' are skipped.
        /// </summary>
        public static Dictionary<string, double> GetConfig(string[] lines)
        {
            var dic = new Dictionary<string, double>(10);
            var IsInSection = false;
            var realLines = 0;//统计没有则置回实际行
            foreach (var line in lines)
            {
                var trimmed = line.Trim();
                if (string.IsNullOrEmpty(trimmed)) { realLines++; continue; }

                if (trimmed == ConfigHeader)
                {
                    IsInSection = true;
                    realLines++;
                    continue;
                }
                // The header only arms this stop: after it, the first line containing '[' ends
                // reading, and pairs above the header are read as well.
                if (IsInSection && trimmed.Contains("[")) break;
                var pair = trimmed.Split('=');
                if (pair.Length != 2) continue;
                var varName = pair[0].Trim();
                if (!double.TryParse(pair[1].Trim(), out double varValue)) continue;
                // Adds the key first so the assignment below both inserts and overwrites.
                if (!dic.ContainsKey(varName)) dic.Add(varName, default);
                dic[varName] = varValue;
            }
            return dic;
        }

        /// <summary>
        /// Collects the data lines of the section that starts at the exact header line and ends at
        /// the next line containing '['. Each comma-split line is passed to parseDataLine together
        /// with the current row index. A missing header gives an empty, successful table.
        /// </summary>
        internal static CommonExecuteResult<double[][]> GetTable(string[] lines, string header, Func<string[], int, double[]> parseDataLine)
        {
            var rows = new List<double[]>(lines.Length / 2);
            var isInSection = false;
            int realLines = 0;
            foreach (var line in lines)
            {
                var trimmed = line.Trim();
                if (string.IsNullOrEmpty(trimmed)) { realLines++; continue; }
                if (!isInSection)
                {
                    if (trimmed == header)
                    {
                        isInSection = true;
                        realLines++;
                        continue;
                    }
                }
                else
                {
                    // A bracket line ends the section, so sections may appear in any order in the
                    // file.
                    if (trimmed.Contains("[")) break;
                    var pair = trimmed.Split(',');
                    var row = parseDataLine(pair, rows.Count);
                    // A null from the parser fails the whole read. The number in the message
                    // counts the blank lines, the header and the accepted rows seen so far.
                    if (row == null) return new CommonExecuteResult<double[][]>(new Exception($"第{realLines}行数据有误，读取{header}失败"));
                    rows.Add(row);
                    realLines++;
                }
            }
            return new CommonExecuteResult<double[][]>(rows.ToArray());
        }

        /// <summary>
        /// 获取由H修正主要是GPR修正数
        /// </summary>
        /// <param name="mileage"></param>
        /// <param name="hCorrections"></param>
        /// <returns></returns>
        public static double GetdHCorrection(double mileage, double bias, params BaseVerCorrection[] hCorrections)
        {
            // Sums the corrections that apply at the mileage and offset; null or empty input gives
            // 0. Each correction receives the last one that applied, and one of the same runtime
            // type as that last one is skipped. Example: in [A1, A2, B1] with A1 applying, A2 is
            // skipped and B1 evaluated. In [A1, B1, A2], A2 is evaluated, because the last one
            // applied is B1.
            if (hCorrections == null || hCorrections.Length == default) return default;
            var dh = 0d;
            BaseVerCorrection lastR = default;
            foreach (var ele in hCorrections)
            {
                //同类型修正只取第一个有效值
                if (lastR != default && lastR.GetType() == ele.GetType())
                {
                    continue;
                }
                // A null result means the correction does not apply here; it neither adds to dh
                // nor becomes lastR.
                var x = ele.GetHCorrection(mileage, bias, lastR);
                if (!x.HasValue) continue;
                lastR = ele;
                dh += x.Value;
            }
            return dh;
        }

        /// <summary>
        /// 计算竖曲线设计高程
        /// </summary>
        /// <param name="mileage"></param>
        /// <returns></returns>
        public static double Vertical_curve(double mileage, IEnumerable<BaseVerLine> verLines)
        {
            // The first profile line that returns an elevation for the mileage wins. No lines, or
            // no match, throws, which line_xyz reports as elevation unavailable.
            if (verLines == null || verLines.Count() == 0)
            {
                throw new Exception($"错误发生在{nameof(Vertical_curve)}，没有竖曲线数据");
            }
            foreach (var item in verLines)
            {
                var h = item.GetH(mileage);
                if (h != null)
                {
                    return h.Value;
                }
            }
            throw new Exception($"错误发生在{nameof(Vertical_curve)}，输入里程不在设计范围");
        }

        /// <summary>
        /// Profile elevation plus the summed corrections; throws through Vertical_curve when the
        /// mileage is outside the profile.
        /// </summary>
        public static double GetH(double mileage, double bias, IEnumerable<BaseVerLine> verLines, params BaseVerCorrection[] hCorrections) => Vertical_curve(mileage, verLines) + GetdHCorrection(mileage, bias, hCorrections);

        /// <summary>
        /// 计算里程对应的线路累计长度，负里程表示断链重复段的后一个里程
        /// </summary>
        /// <param name="Mileage"></param>
        private static double Mileage_length(double Mileage, List<BaseHorLine> horlines)
        {
            // Distance along the alignment from the first element's start to a mileage, summing
            // element lengths ([9] − [8]) up to the element that contains the mileage. A mileage
            // past the end gives the total length.
            var lines = horlines;
            int Element_num = horlines.Count;
            double mileage_length = 0;
            var flag = 1;//要素全长，flag里程负为2
            // For a negative mileage, the first containing element is counted in full once before
            // continuing, which resolves a chainage repeated at a broken chain. Example: elements
            // 10800–10950 and 10949.949–11000: 10949.98 gives 149.98, and −10949.98 gives 150 +
            // 0.031 = 150.031.
            if (Mileage < 0)//反算里程
            {
                Mileage = -Mileage;
                flag = 2;
            }
            for (int i = 0; i < Element_num; ++i)
            {
                var length_i_0 = lines[i][9] - lines[i][8];
                if (Mileage >= lines[i][9])
                {
                    // 当给出的里程数大于下一线元起始里程，返回线元全长
                    mileage_length += length_i_0;
                }
                else
                {
                    //更新重复里程的后一个里程数计算
                    if (flag == 2)
                    {
                        // The flag is reset so that the next containing element, the one after the
                        // break, supplies the partial length.
                        flag = 1;
                        mileage_length = mileage_length + length_i_0;
                    }
                    else
                    {
                        //返回当前线元起始里程到输入里程的长度
                        var length_0_j = Mileage - lines[i][8];
                        mileage_length += length_0_j;
                        break;
                    }
                }
            }
            return mileage_length;
        }

        /// <summary>
        /// 平面计算
        /// </summary>
        /// <param name="mileage"></param>
        /// <returns></returns>
        public static RoadXYPoint line_compute(double mileage, List<BaseHorLine> horlines)
        {
            // Returns the point from the first line whose GetHorPoint gives a result, or null when
            // no element covers the mileage; list order decides which element answers at a shared
            // boundary.
            foreach (var item in horlines)
            {
                var pt = item.GetHorPoint(mileage);
                if (pt != null)
                {
                    return pt;
                }
            }
            return null;
        }

        /// <summary>
        /// 方向坐标反算里程
        /// </summary>
        /// <param name="xi"></param>
        /// <param name="yi"></param>
        public static MileageBias xy2Mileage_(double xi, double yi, List<BaseHorLine> horlines, out string errorMsg)
        {
            // Inverse by repeated projection, starting from row 0's start point. The along-tangent
            // component of the vector to the point, dist·cos(angle), is added to a running length,
            // which is turned into an element and mileage by subtracting element lengths in order.
            // The loop stops when that component falls below eps, and the offset is the remaining
            // distance.
            errorMsg = string.Empty;
            if (horlines.Count < 1)
            {
                errorMsg = "xy2Mileage计算错误：没有平曲线要素";
                return null;
            }
            int Element_num = horlines.Count;


            double result_mileage;
            double length_dist;
            var Element_table = horlines;


            //truth start XY
            double x_truth_stakepoint = Element_table[0][1], y_truth_stakepoint = Element_table[0][2];
            double eps = 1e-3;
            double aj_truth_stakepoint = Element_table[0][3];
            double delta_x = xi - x_truth_stakepoint;
            double delta_y = yi - y_truth_stakepoint;
            double length_dist_k = 0;
            double beta = Math.Atan2(delta_y, delta_x) * 180 / Math.PI;
            double bias_angle = Math.Abs(aj_truth_stakepoint - beta);
            if (bias_angle < 0) bias_angle = 360 + bias_angle;
            //试切测的偏差里程
            double mileage_bias_k = Math.Sqrt(Math.Pow(delta_x, 2) + Math.Pow(delta_y, 2)) * Math.Cos(bias_angle * Math.PI / 180);
            // Each pass moves the running length by the latest along-tangent residual, evaluates
            // the alignment there and projects again.
            while (true)
            {
                double mileage_increment_k = length_dist_k + mileage_bias_k;
                double mileage_increment_k0 = mileage_increment_k;
                var data_len = 0.0;
                //求出正确的里程
                //循环至最终所求断链里程带相应条件的小里程点
                int j;
                // Example: element lengths 100 and 50 with a running length of 120 stop at element
                // 1, 20 in.
                for (j = 0; j < Element_num; ++j)
                {
                    data_len = Element_table[j][9] - Element_table[j][8];
                    if (mileage_increment_k0 <= data_len)
                    {
                        break;
                    }
                    else
                    {
                        mileage_increment_k0 = mileage_increment_k0 - data_len;
                    }
                }

                if (j == Element_num && mileage_increment_k0 > data_len)
                {
                    errorMsg = "xy2Mileage计算错误：坐标不在设计数据范围内";
                    return null;
                }

                var station_edgeNum_k = Element_table[j][8];
                //试切的里程
                result_mileage = station_edgeNum_k + mileage_increment_k0;
                var calqlc_k = Mileage_length(result_mileage, Element_table);
                calqlc_k = (Math.Round(calqlc_k * 100000)) / 100000;
                mileage_increment_k = (Math.Round(mileage_increment_k * 100000)) / 100000;
                // Sign choice: if the alignment length up to the candidate mileage, rounded to
                // 1e−5, is shorter than the running length, the candidate is the second occurrence
                // of a repeated chainage and is made negative.
                var q = calqlc_k < mileage_increment_k ? -1 : 1;
                result_mileage = (station_edgeNum_k + mileage_increment_k0) * q;
                length_dist_k = mileage_increment_k;
                //试切后的里程对应的x0,y0,aj
                var pt = line_compute(result_mileage, Element_table);
                if (pt == null) throw new Exception($"错误发生在xy2Mileage.line_compute，计算里程：{result_mileage}");
                x_truth_stakepoint = pt.X;
                y_truth_stakepoint = pt.Y;
                aj_truth_stakepoint = pt.TangentAzimuth;
                delta_x = xi - x_truth_stakepoint;
                delta_y = yi - y_truth_stakepoint;
                var dist = Math.Sqrt(Math.Pow(delta_x, 2) + Math.Pow(delta_y, 2));
                beta = Math.Atan2(delta_y, delta_x) * 180 / Math.PI;
                bias_angle = Math.Abs(aj_truth_stakepoint - beta);
                if (bias_angle < 0) bias_angle = 360 + bias_angle;
                mileage_bias_k = dist * Math.Cos(bias_angle * Math.PI / 180);
                if (Math.Abs(mileage_bias_k) < eps)
                {
                    length_dist = dist;
                    // The converged mileage is rounded to 1e−4 and re-evaluated. If that point
                    // lies more than 0.1 farther from the converged foot than the offset distance,
                    // the mileage sign is flipped.
                    result_mileage = (Math.Round(result_mileage * 10000)) / 10000;

                    //更新为里程正负的当前里程对应的标准xy
                    var pt1 = line_compute(result_mileage, Element_table);
                    var delta_x2 = pt1.X - x_truth_stakepoint;
                    var delta_y2 = pt1.Y - y_truth_stakepoint;
                    var dist2 = Math.Sqrt(Math.Pow(delta_x2, 2) + Math.Pow(delta_y2, 2));
                    if (dist2 - length_dist > 0.1)
                    {
                        result_mileage = -1 * result_mileage;
                    }
                    break;
                }

            }

            // The offset sign comes from the unsigned angle difference: up to 180° gives a
            // negative offset.
            if (bias_angle <= 180) length_dist = -1 * length_dist;
            return new MileageBias() { Mileage = result_mileage, Bias = length_dist };
        }

        /// <summary>
        ///  方向坐标反算里程 2022/5/12日写
        /// </summary>
        /// <param name="xi"></param>
        /// <param name="yi"></param>
        public static MileageBias xy2Mileage__(double xi, double yi, List<BaseHorLine> Element_table, out string errorMsg)
        {
            // Projection search like xy2Mileage_, with eps 1e−4, stepping by the magnitude of each
            // projection. A converged foot more than 30 from the point is rejected by setting the
            // step to 1 and continuing.
            int Element_num = Element_table.Count;

            errorMsg = string.Empty;
            if (Element_table.Count < 1)
            {
                errorMsg = "xy2Mileage计算错误：没有平曲线要素";
                return null;
            }

            //用于试切变量
            double length_dist_k = 0;


            //初值
            double x_truth_stakepoint = Element_table[0][1], y_truth_stakepoint = Element_table[0][2];
            double eps = 0.0001;
            double result_mileage = 0;
            double aj_truth_stakepoint = Element_table[0][3];
            double delta_x = xi - x_truth_stakepoint;
            double delta_y = yi - y_truth_stakepoint;
            double mileage_increment_k = 0;
            double beta = Math.Atan2(delta_y, delta_x) * 180 / Math.PI;
            if (beta < 0) beta += 360;
            double bias_angle = Math.Abs(aj_truth_stakepoint - beta);
            if (bias_angle < 0) bias_angle = 360 + bias_angle;
            var mileage_bias_k = Math.Sqrt(Math.Pow(delta_x, 2) + Math.Pow(delta_y, 2)) * Math.Cos(bias_angle * Math.PI / 180);

            while (true)
            {
                // The running length only grows, by the magnitude of the last projection.
                var mileage_increment_k0 = mileage_increment_k + Math.Abs(mileage_bias_k);
                double mileage_increment = mileage_increment_k0;
                double Element_End = 0;
                //求出正确的里程
                //循环至最终所求断链里程带相应条件的小里程点
                int j;
                for (j = 0; j < Element_num; j++)
                {
                    Element_End = Element_table[j][9] - Element_table[j][8];
                    if (mileage_increment <= Element_End)
                    {
                        break;
                    }
                    else
                    {
                        mileage_increment = mileage_increment - Element_End;
                    }
                }
                if (j == Element_num && mileage_increment > Element_End)
                {
                    errorMsg = "xy2Mileage计算错误：坐标不在设计数据范围内";
                    return null;
                }


                var station_edgeNum_k = Element_table[j][8];

                result_mileage = station_edgeNum_k + mileage_increment;

                var calqlc_k = Mileage_length(result_mileage, Element_table);
                calqlc_k = (Math.Round(calqlc_k * 100000)) / 100000;
                mileage_increment_k0 = (Math.Round(mileage_increment_k0 * 100000)) / 100000;



                int s;
                if (calqlc_k < mileage_increment_k0) s = -1; else s = 1;
                result_mileage = (station_edgeNum_k + mileage_increment) * s;
                //X,Y循环转移
                mileage_increment_k = mileage_increment_k0;

                //更新为那次里程试切的坐标值，方位角、偏距
                var pt = line_compute(result_mileage, Element_table);
                if (pt == null) throw new Exception($"错误发生在xy2Mileage.line_compute，计算里程：{result_mileage}");
                x_truth_stakepoint = pt.X;
                y_truth_stakepoint = pt.Y;
                aj_truth_stakepoint = pt.TangentAzimuth;
                delta_x = xi - x_truth_stakepoint;
                delta_y = yi - y_truth_stakepoint;

                double length_dist = Math.Sqrt(Math.Pow(delta_x, 2) + Math.Pow(delta_y, 2));
                beta = Math.Atan2(delta_y, delta_x) * 180 / Math.PI;
                if (beta < 0) beta = 360 + beta;
                bias_angle = Math.Abs(aj_truth_stakepoint - beta);
                if (bias_angle < 0) bias_angle = 360 + bias_angle;
                mileage_bias_k = length_dist * Math.Cos(bias_angle * Math.PI / 180);
                if (Math.Abs(mileage_bias_k) < eps)
                {
                    // Feet farther than 30 from the point are treated as a wrong tangent point,
                    // and the search moves 1 further along.
                    if (length_dist < 30)
                    {
                        length_dist_k = length_dist;
                        result_mileage = (Math.Round(result_mileage * 10000)) / 10000;

                        //更新为里程正负的当前里程对应的标准xy
                        var pt1 = line_compute(result_mileage, Element_table);
                        var x_truth_stakepoint1 = pt1.X;
                        var y_truth_stakepoint1 = pt1.Y;
                        var delta_x2 = x_truth_stakepoint1 - x_truth_stakepoint;
                        var delta_y2 = y_truth_stakepoint1 - y_truth_stakepoint;
                        var dist2 = Math.Sqrt(Math.Pow(delta_x2, 2) + Math.Pow(delta_y2, 2));
                        if (dist2 - length_dist_k > 0.1)
                        {
                            result_mileage = -1 * result_mileage;
                        }
                        break;
                    }
                    else
                        mileage_bias_k = 1;
                }

            }
            // Offset sign: negative when the tangent azimuth minus the direction to the point is
            // below −180 or above 0.
            if (aj_truth_stakepoint - beta < -180 || aj_truth_stakepoint - beta > 0)
                length_dist_k = -length_dist_k;
            return new MileageBias() { Mileage = result_mileage, Bias = length_dist_k };
        }

        /// <summary>
        ///  方向坐标反算里程 2022/6/3日写
        /// </summary>
        /// <param name="xi"></param>
        /// <param name="yi"></param>
        public static MileageBias xy2Mileage____(double xi, double yi, List<BaseHorLine> Element_table, out string errorMsg)
        {
            // Projection search that keeps the angle difference signed and wraps it into 0–360
            // before the cosine. A candidate foot more than 30 away advances the running length by
            // 1 and the search continues.
            int Element_num = Element_table.Count;


            errorMsg = string.Empty;
            if (Element_table.Count < 1)
            {
                errorMsg = "xy2Mileage计算错误：没有平曲线要素";
                return null;
            }

            //试算出偏距和相对坐标
            double g = Element_table[0][1], f = Element_table[0][2];
            var proj_dist_k = 0.0;
            var eps = 0.0001;

            double result_mileage = 0d, proj_dist = 0d;
            double fwj = Element_table[0][3];
            double delta_x = xi - g;
            double delta_y = yi - f;
            var mil_old_k = 0d;
            double beta = Math.Atan2(delta_y, delta_x) * 180 / Math.PI;
            if (beta < 0) beta += 360;
            double bias_angle = Math.Abs(fwj - beta);
            if (bias_angle < 0) bias_angle = 360 + bias_angle;
            proj_dist = Math.Sqrt(Math.Pow(delta_x, 2) + Math.Pow(delta_y, 2)) * Math.Cos(bias_angle * Math.PI / 180);
            while (true)
            {
                // mil is the running length, advanced by the magnitude of the last projection.
                var mil = mil_old_k + Math.Abs(proj_dist);
                double mil_k = mil;
                double Element_End = 0;
                //求出正确的里程
                //循环至最终所求断链里程带相应条件的小里程点
                int j;
                for (j = 0; j < Element_num; j++)
                {
                    Element_End = Element_table[j][9] - Element_table[j][8];
                    if (mil_k <= Element_End)
                    {
                        break;
                    }
                    else
                    {
                        mil_k = mil_k - Element_End;
                    }
                }

                if (j == Element_num && mil_k > Element_End)
                {
                    result_mileage = 0; proj_dist = 0;
                    errorMsg = "xy2Mileage计算错误：坐标不在设计数据范围内";
                    return null;
                }



                double kd = Element_table[j][8];

                result_mileage = kd + mil_k;
                double result_mileage_k = result_mileage;
                var lsc = Mileage_length(result_mileage_k, Element_table);
                lsc = (Math.Round(lsc * 100000)) / 100000;
                var mileage_bias_k = (Math.Round(mil * 100000)) / 100000;


                int q;
                if (lsc < mileage_bias_k) q = -1; else q = 1;



                result_mileage = (kd + mil_k) * q;
                //X,Y循环转移
                mil_old_k = mileage_bias_k;




                var pt = line_compute(result_mileage, Element_table);
                if (pt == null) throw new Exception($"错误发生在xy2Mileage.line_compute，计算里程：{result_mileage}");
                g = pt.X;
                f = pt.Y;
                fwj = pt.TangentAzimuth;
                delta_x = xi - g;
                delta_y = yi - f;

                var proj_dist_new = Math.Sqrt(Math.Pow(delta_x, 2) + Math.Pow(delta_y, 2));
                beta = Math.Atan2(delta_y, delta_x) * 180 / Math.PI;
                if (beta < 0) beta = 360 + beta;
                // Signed difference, tangent azimuth minus the direction to the point, wrapped
                // into 0–360.
                bias_angle = fwj - beta;
                if (bias_angle < 0) bias_angle = 360 + bias_angle;
                proj_dist = proj_dist_new * Math.Cos(bias_angle * Math.PI / 180);
                if (Math.Abs(proj_dist) < eps)
                {
                    // Converged feet farther than 30 from the point are rejected.
                    if (proj_dist_new < 30)
                    {
                        proj_dist_k = proj_dist_new;
                        result_mileage = (Math.Round(result_mileage * 10000)) / 10000;
                        //更新为里程正负的当前里程对应的标准xy
                        var pt2 = line_compute(result_mileage, Element_table);
                        if (pt2 == null) throw new Exception($"错误发生在xy2Mileage.line_compute，计算里程：{result_mileage}");
                        var g1 = pt2.X;
                        var f1 = pt2.Y;
                        var delta_x1 = g1 - g;
                        var delta_y1 = f1 - f;
                        var r = Math.Sqrt(Math.Pow(delta_x1, 2) + Math.Pow(delta_y1, 2));
                        if (r - proj_dist_k > 0.1)
                        {
                            result_mileage = -result_mileage;
                        }
                        break;
                    }
                    else
                        proj_dist = 1;
                }

            }
            // Offset sign: negative when the signed difference is below −180 or above 0.
            if (fwj - beta < -180 || fwj - beta > 0)
                proj_dist_k = -proj_dist_k;
            return new MileageBias() { Mileage = result_mileage, Bias = proj_dist_k };
        }

        /// <summary>
        ///  方向坐标反算里程
        /// </summary>
        /// <param name="xi"></param>
        /// <param name="yi"></param>
        private static MileageBias xy2Mileage(double xi, double yi, List<BaseHorLine> Element_table, out string errorMsg)
        {
            // Inverse used by GetMileageBias. A converged foot farther than 20 from the point is
            // rejected, and the running length advances by 5 before the next try. Example: start
            // (0, 0) with azimuth 0 and point (30, 2): distance ≈ 30.07 at 3.81° off the tangent,
            // so the first step is 30 along the alignment.
            int Element_num = Element_table.Count;


            errorMsg = string.Empty;
            if (Element_table.Count < 1)
            {
                errorMsg = "xy2Mileage计算错误：没有平曲线要素";
                return null;
            }

            //试算出偏距和相对坐标
            double g = Element_table[0][1], f = Element_table[0][2];
            var proj_dist = 0.0;
            var eps = 0.0001;

            double result_mileage = 0, proj_dist_k = 0;
            var result_mileage_k = 0.0;
            double fwj = Element_table[0][3];
            double delta_x = xi - g;
            double delta_y = yi - f;
            var mil_old_k = 0d;
            double beta = Math.Atan2(delta_y, delta_x) * 180 / Math.PI;
            if (beta < 0) beta += 360;
            double bias_angle = Math.Abs(fwj - beta);
            if (bias_angle < 0) bias_angle = 360 + bias_angle;
            // Initial along-tangent component from the first element's start point and azimuth.
            proj_dist = Math.Sqrt(Math.Pow(delta_x, 2) + Math.Pow(delta_y, 2)) * Math.Cos(bias_angle * Math.PI / 180);
            while (true)
            {
                // mil is the running length along the alignment. The loop below finds the element
                // where it ends and the remainder mil_k inside that element.
                var mil = mil_old_k + Math.Abs(proj_dist);
                double mil_k = mil;
                double Element_End = 0;
                //求出正确的里程
                int j;
                for (j = 0; j < Element_num; j++)
                {
                    Element_End = Element_table[j][9] - Element_table[j][8];
                    if (mil_k <= Element_End)
                    {
                        break;
                    }
                    else
                    {
                        mil_k = mil_k - Element_End;
                    }
                }

                // Running past the last element means the point projects beyond the design, and
                // null is returned with a message.
                if (j == Element_num && mil_k > Element_End)
                {
                    proj_dist = 0;
                    proj_dist_k = 0;
                    errorMsg = "xy2Mileage计算错误：坐标不在设计数据范围内";
                    return null;
                }



                double kd = Element_table[j][8];

                result_mileage = kd + mil_k;
                result_mileage_k = result_mileage;
                var lsc = Mileage_length(result_mileage_k, Element_table);
                lsc = (Math.Round(lsc * 100000)) / 100000;
                var mileage_bias_k = (Math.Round(mil * 100000)) / 100000;


                int q;
                // Sign choice: if the alignment length up to the candidate mileage, rounded to
                // 1e−5, is shorter than the running length, the candidate is the second occurrence
                // of a repeated chainage and is made negative.
                if (lsc < mileage_bias_k) q = -1; else q = 1;



                result_mileage = (kd + mil_k) * q;
                mil_old_k = mileage_bias_k;

                var pt = line_compute(result_mileage, Element_table);
                if (pt == null) throw new Exception($"错误发生在xy2Mileage.line_compute，计算里程：{result_mileage}");
                g = pt.X;
                f = pt.Y;
                fwj = pt.TangentAzimuth;
                delta_x = xi - g;
                delta_y = yi - f;

                var proj_dist_new = Math.Sqrt(Math.Pow(delta_x, 2) + Math.Pow(delta_y, 2));
                beta = Math.Atan2(delta_y, delta_x) * 180 / Math.PI;
                if (beta < 0) beta = 360 + beta;
                // The angle difference is kept signed and wrapped into 0–360. Its cosine gives the
                // along-track residual whose magnitude is the next step, and at the end it also
                // fixes the offset side.
                bias_angle = fwj - beta;
                if (bias_angle < 0) bias_angle = 360 + bias_angle;
                proj_dist = proj_dist_new * Math.Cos(bias_angle * Math.PI / 180);
                // Converged when the residual is under eps = 1e−4.
                if (Math.Abs(proj_dist) < eps)
                {
                    // A foot farther than 20 from the point is taken for a wrong tangent point.
                    // Setting the residual to 5 moves the search 5 further along.
                    if (proj_dist_new < 20)
                    {
                        proj_dist_k = proj_dist_new;
                        // The converged mileage is rounded to four decimals and re-evaluated. If
                        // that point is more than 0.1 farther from the converged foot than the
                        // offset distance, the mileage is negated.
                        result_mileage = (Math.Round(result_mileage * 10000)) / 10000;
                        pt = line_compute(result_mileage, Element_table);
                        if (pt == null) throw new Exception($"错误发生在xy2Mileage.line_compute，计算里程：{result_mileage}");
                        var g1 = pt.X;
                        var f1 = pt.Y;
                        var delta_x1 = g1 - g;
                        var delta_y1 = f1 - f;
                        var r = Math.Sqrt(Math.Pow(delta_x1, 2) + Math.Pow(delta_y1, 2));
                        if (r - proj_dist_k > 0.1)
                        {
                            result_mileage = -result_mileage;
                        }
                        break;
                    }
                    else
                        proj_dist = 5;

                }
            }
            // bias_angle is the azimuth minus the direction to the point, within 0–360. Below 180
            // the point lies toward azimuth − 90° and the offset is negative, matching line_Bias,
            // which places positive offsets toward azimuth + 90°.
            if (bias_angle < 180)
                proj_dist_k = -proj_dist_k;
            return new MileageBias() { Mileage = result_mileage, Bias = proj_dist_k };
        }

        /// <summary>
        ///  方向坐标反算里程-偏距分正负判断 2022/8/11写
        /// </summary>
        /// <param name="xi"></param>
        /// <param name="yi"></param>
        public static MileageBias xy2Mileage_____(double xi, double yi, List<BaseHorLine> Element_table, out string errorMsg)
        {
            // Searches on the mileage directly instead of a running length, re-ranking the
            // elements as it goes.
            errorMsg = string.Empty;
            // Elements are ranked by the distance from the point to each element's result at the
            // projection onto its start tangent. Elements that give no point there sort last with
            // double.MaxValue.
            var linkedList = Element_table.OrderBy(t =>
            {
                var x = VectorTool.DotProduct(yi - t.StartPointY, xi - t.StartPointX, AngCoordCaculater.CaldE(t.StartAzimuth, 1), AngCoordCaculater.CaldN(t.StartAzimuth, 1));
                var l = x + t.StartMileage;
                var pt1 = t.GetHorPoint(l);
                if (pt1 == null) return double.MaxValue;
                return VectorTool.GetDistance(pt1.X, pt1.Y, xi, yi);
            }).ToList();
            // The first guess is the best-ranked element's start mileage plus the straight-line
            // distance to its start.
            double start = linkedList[0].StartMileage + VectorTool.GetDistance(xi, yi, linkedList[0].StartPointX, linkedList[0].StartPointY);
            BaseHorLine f1 = null;
            RoadXYPoint pt = null;
            double l1 = 0;

            int i;
            double l;
            // Each pass evaluates the first ranked element that answers at the current mileage and
            // adds the along-tangent residual. It stops once that residual is within 1e−4, and no
            // answering element returns null.
            do
            {
                i = 0;
                foreach (var item in linkedList)
                {
                    pt = item.GetHorPoint(start);
                    if (pt != null) { f1 = item; break; }
                    i++;
                }
                if (pt == null)
                {
                    errorMsg = "xy2Mileage计算错误：坐标不在设计数据范围内";
                    return null;
                }
                // The answering element moves to the front so it is tried first on the next pass.
                if (i != 0)
                {
                    linkedList.Remove(f1);
                    linkedList.Insert(0, f1);
                }
                // The residual is the dot product of the vector to the point with the components
                // CaldE and CaldN give for the tangent azimuth at length 1.
                l = VectorTool.DotProduct(yi - pt.Y, xi - pt.X, AngCoordCaculater.CaldE(pt.TangentAzimuth, 1), AngCoordCaculater.CaldN(pt.TangentAzimuth, 1));
                start += l;
            } while (Math.Abs(l) > 0.0001);
            l1 = VectorTool.GetDistance(pt.X, pt.Y, xi, yi);
            // The offset is the distance from the last foot, positive when IsAtRightSize holds for
            // the point relative to the tangent.
            return new MileageBias() { Mileage = start, Bias = VectorTool.IsAtRightSize(yi - pt.Y, xi - pt.X, AngCoordCaculater.CaldE(pt.TangentAzimuth, 1), AngCoordCaculater.CaldN(pt.TangentAzimuth, 1)) ? l1 : -1 * l1 };

        }

        /// <summary>
        /// 计算管片姿态
        /// </summary>
        private static CommonExecuteResult<SegmentAtt> Segment_stance(NEZ pt, SegmentAttAPIConfig config)
        {
            // Segment attitude from a measured point on the segment. The point is raised to the
            // tunnel centre height, projected to mileage, offset and height difference, and
            // compared with the designed centre from the shift tables.
            var Tunnel_Bias_table = config.TunnelShifts.TunnelBiasShifts;
            var Tunnel_h_table = config.TunnelShifts.TunnelHShifts;
            double hi = pt.Z;
            double tunnel_radius = config.SegmentToolSizes.TunnelRadius;
            double ruler_length = config.SegmentToolSizes.RulerLenght;
            double ruler_offset = config.SegmentToolSizes.RulerOffset;
            //尺子测点到隧道中心的高差
            double center_height = Math.Sqrt(tunnel_radius * tunnel_radius - ruler_length * ruler_length / 4) - ruler_offset;
            // The distance from the ruler chord's midpoint to the circle centre is √(R² − (L/2)²),
            // less the ruler offset. Example: R = 2.75, L = 2, offset 0.1 gives √6.5625 − 0.1 ≈
            // 2.4617.
            double center_h = hi + center_height;
            // pt.Z is changed on the caller's object for the projection and restored straight
            // after; the result already holds the height difference at the raised point.
            pt.Z = center_h;
            var result = GetMileageBias(pt, config.RoadLineDesign);
            pt.Z = hi;
            if (!result.IsSuccess)
            {
                return new CommonExecuteResult<SegmentAtt>(result.InnerException);
            }
            var mbh = result.Content;
            double bias = mbh.Bias;
            double dh = mbh.dH;
            double mileage = mbh.Mileage;
            // Design centre height relative to the profile: the height shift less the radius.
            double tunnel_h = tunel_h_get(Tunnel_h_table, mileage) - tunnel_radius;
            double tunnel_bias = tunel_bias_get(Tunnel_Bias_table, mileage);
            // hDiff and yDiff are the measured deviations from the design centre, in height and in
            // offset.
            double hDiff = dh - tunnel_h;
            double yDiff = bias - tunnel_bias;
            // The alignment point at offset 0 supplies the tangent azimuth and the profile height
            // for the design centre.
            var center = line_xyz(mileage, 0, config.RoadLineDesign);
            // The design centre in plan is that point moved |shift| toward azimuth ± 90°, by the
            // shift's sign; a zero shift leaves it on the alignment.
            double bias_azimuth = AngCoordCaculater.CastAzimuth(center.TangentAzimuth + Math.Sign(tunnel_bias) * 90);
            double design_N = center.X + AngCoordCaculater.CaldN(bias_azimuth, Math.Abs(tunnel_bias));
            double design_E = center.Y + AngCoordCaculater.CaldE(bias_azimuth, Math.Abs(tunnel_bias));
            double design_Z = center.H + tunnel_h;
            return new CommonExecuteResult<SegmentAtt>(new SegmentAtt() { Mileage = mileage, HDiff = hDiff, YDiff = yDiff, TunnelCenterDesignN = design_N, TunnelCenterDesignE = design_E, TunnelCenterDesignZ = design_Z });
        }

        #region 测试
        /// <summary>
        /// Section header that GetConfig looks for; it must match a trimmed line exactly.
        /// </summary>
        public const string ConfigHeader = "[Config]";

        /// <summary>
        /// Self-check run. It builds the designs from the sample arrays and dumps their tables,
        /// then runs the line and inverse checks, segment attitude and section deviation over the
        /// sample points. Finally it writes the configuration to a file, reads it back and repeats
        /// the attitude run.
        /// </summary>
        public static void Test()
        {
            var JD_table = JD_table_Array.Select(t => new PointElement(t)).ToList();
            var Broken_links_table = Broken_links_table_Array.Select(t => new BrokenLinkElement(t)).ToList();

            //生成新的Design_Table和primary_pointtable
            var (PrimaryLines, HDesign, JDElement_table) = GetHorLine(JD_table, Broken_links_table);
            var Element_table = PrimaryLines;
            Log(HDesign, @"Element_table_fmos.txt");
            Log(JDElement_table, @"JDElement_table_fmos.txt");


            //function2  //计算垂直方向要素各项指标，插值出详盘各行高程
            //data初始格式变量提取--垂直要素数据
            //提取Pkh,H,R数据,R在曲线段输入为正，反之为负

            var Design_Vertical_Element_table = Design_Vertical_Element_table_Array.Select(t => new VerRawDesignElement(t)).ToList();

            // The preallocating profile builder is the one used here.
            var (mbtable, Vertical_Element_table) = pretreatment_Vertical_curve(Design_Vertical_Element_table, Broken_links_table);
            Log(Vertical_Element_table, @"Vertical_Element_table_fmos.txt");

            // One section row per side: radius 2.75 swept through 180°, in pre_Tunnel_Elenment_R's
            // column layout.
            double[][] section_Elements_L = new double[][]{
                new double[]{ 0, 0, 2.75, 180, 1 },
            };
            double[][] section_Elements_R = new double[][]{
                 new double[]{0,0,2.75,180,1 },
            };


            // The left rows are mirrored inside GetSectionComponents, so equal rows give a
            // symmetric outline.
            var section_Elements_LR = GetSectionComponents(section_Elements_L.Select(t => new TunnelSectionDesignElement(t)).ToList(), section_Elements_R.Select(t => new TunnelSectionDesignElement(t)).ToList());
            Log(section_Elements_LR, @"section_Elenment_fmos.txt");

            var Tunnel_Bias_table = Tunnel_Bias_table_Array.Select(t => new TunnelBiasShift(t)).ToList();

            var Tunnel_h_table = Tunnel_h_table_Array.Select(t => new TunnelHShift(t)).ToList();

            var Design_mileage_Tunnel_h = new TunnelShifts() { TunnelHShifts = Tunnel_h_table, TunnelBiasShifts = Tunnel_Bias_table };



            var Cross_section_table = Cross_section_Array.Select(t => new SuperelevationCorrection(t)).ToList();

            var roadlineDesign = new RoadLineDesign()
            {
                HorLines = PrimaryLines,
                VerLines = mbtable,
                CrossSections = Cross_section_table,
                StartMileage = JD_table[0].StartMileage,
                PointElements = JD_table,
                BrokenLinkElements = Broken_links_table,
                VerRawDesignElements = Design_Vertical_Element_table
            };
            var config = new SegmentAttAPIConfig() { RoadLineDesign = roadlineDesign, TunnelShifts = Design_mileage_Tunnel_h };

            Test_line_compute(roadlineDesign.HorLines);
            Test_xy2Mileage(roadlineDesign.HorLines);
            var points = getTestData(testData);
            Test_xy2Mileage(points, roadlineDesign.HorLines);

            Test_Segment_stance(points, config, @"test_Segment_stance_fmos.txt");

            Test_xyz2Over_excavation(points, roadlineDesign, Design_mileage_Tunnel_h, section_Elements_LR);
            //function5 写出输入文件
            string inputFileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", "SegmentInput.txt");
            // Round trip through the text format: GetFileString's output must parse back through
            // ReadFromString for the second run to match the first.
            System.IO.File.WriteAllText(inputFileName, config.GetFileString());

            // The second attitude run writes to a separate file, so the two outputs can be
            // compared.
            var newconfigRead = SegmentAttAPIConfig.ReadFromString(System.IO.File.ReadAllText(inputFileName));

            Test_Segment_stance(points, newconfigRead.Content, @"test_Segment_stance_API.txt");


        }

        /// <summary>
        /// Compares computed points at offset 2.2 with reference N, E and Z from a local text file:
        /// column 2 holds the mileage and columns 3–5 the reference, and each line prints the three
        /// differences. A failed configuration read returns without output.
        /// </summary>
        public static void Test2()
        {
            var configFileContent = TestConfigFileContent;
            var correctDataFile = System.IO.File.ReadAllLines(@"C:\D\galreren\FMOS\QuariLor\RoadDesign\由里程偏距计算XYZ(左边为真实右边为计算).txt");

            var resultConfig = RoadLineDesign.ReadFromString(configFileContent.Split('\n'));
            if (!resultConfig.IsSuccess)
            {
                return;
            }
            var road = resultConfig.Content;
            Console.WriteLine(string.Join("\n", road.PointElements.Select(t => t.ToString())));
            Console.WriteLine("\n\n");
            Console.WriteLine(string.Join("\n", road.HorDesignElements.Select(t => t.ToString())));
            Console.WriteLine("\n\n");
            Console.WriteLine(string.Join("\n", road.Vertical_Element_table.Select(t => t.ToString())));
            Console.WriteLine("\n\n");


            // Lines whose mileage column does not parse are skipped, so a header line is passed
            // over.
            foreach (var item in correctDataFile)
            {
                var its = item.Split(',');
                if (double.TryParse(its[2], out double mileage))
                {
                    var pt = road.GetPt(mileage, 2.2).Content.Item1;
                    Console.Write($"{its[0]},{mileage},{pt.N},{pt.E},{pt.Z}");
                    double.TryParse(its[3], out double cn);
                    double.TryParse(its[4], out double ce);
                    double.TryParse(its[5], out double cz);
                    Console.Write($",{cn - pt.N:F3}");
                    Console.Write($",{ce - pt.E:F3}");
                    Console.Write($",{cz - pt.Z:F3}");
                    Console.WriteLine();
                }
            }

        }

        /// <summary>
        /// Same comparison for another local file pair, at offset 2.3, with the mileage in column 0
        /// and the reference values in columns 1–3.
        /// </summary>
        public static void Test3()
        {
            var configFileContent = System.IO.File.ReadAllText(@"C:\D\galreren\FMOS\QuariLor\RoadDesign\TestData\通州.txt");

            var resultConfig = RoadLineDesign.ReadFromString(configFileContent.Split('\n'));
            if (!resultConfig.IsSuccess)
            {
                return;
            }
            var road = resultConfig.Content;
            Console.WriteLine(string.Join("\n", road.PointElements.Select(t => t.ToString())));
            Console.WriteLine("\n\n");
            Console.WriteLine(string.Join("\n", road.HorDesignElements.Select(t => t.ToString())));
            Console.WriteLine("\n\n");
            Console.WriteLine(string.Join("\n", road.Vertical_Element_table.Select(t => t.ToString())));
            Console.WriteLine("\n\n");

            var correctDataFile = System.IO.File.ReadAllLines(@"C:\D\galreren\FMOS\QuariLor\RoadDesign\TestData\通州复核数据.txt");
            foreach (var item in correctDataFile)
            {
                var its = item.Split(',');
                if (double.TryParse(its[0], out double mileage))
                {
                    var pt = road.GetPt(mileage, 2.3).Content.Item1;
                    Console.Write($"{its[0]},{mileage},{pt.N},{pt.E},{pt.Z}");
                    double.TryParse(its[1], out double cn);
                    double.TryParse(its[2], out double ce);
                    double.TryParse(its[3], out double cz);
                    Console.Write($",{cn - pt.N:F3}");
                    Console.Write($",{ce - pt.E:F3}");
                    Console.Write($",{cz - pt.Z:F3}");
                    Console.WriteLine();
                }
            }

        }

        /// <summary>
        /// Splits on '\n' and on commas, dropping empty fields. Lines with fewer than three values
        /// are skipped, and the rest become X, Y and Z.
        /// </summary>
        private static List<NEZ> getTestData(string data)
        {
            var lines = data.Split('\n');
            var list = new List<NEZ>(lines.Length);
            foreach (var line in lines)
            {
                var pair = line.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (pair.Length < 3) continue;
                var pt = new NEZ();
                pt.X = Convert.ToDouble(pair[0]);
                pt.Y = Convert.ToDouble(pair[1]);
                pt.Z = Convert.ToDouble(pair[2]);
                list.Add(pt);
            }
            return list;
        }

        /// <summary>
        /// Checks that the first sample point projects to mileage 10950 with an offset of about −2,
        /// within 0.001; Debug.Assert only fires in debug builds.
        /// </summary>
        private static void Test_xy2Mileage(List<BaseHorLine> horLines)
        {
            var mb = xy2Mileage(234666.196, 33504.6508, horLines, out string str);
            var m = mb.Mileage;
            var bais = mb.Bias;
            System.Diagnostics.Debug.Assert(Math.Abs(m - 10950) < 0.001);
            System.Diagnostics.Debug.Assert(Math.Abs(bais - (-1.999979092)) < 0.001);
        }

        /// <summary>
        /// Writes the mileage and offset for every sample point to a temp file, numbered in input
        /// order.
        /// </summary>
        private static void Test_xy2Mileage(IEnumerable<NEZ> ps, List<BaseHorLine> horLines)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (var point in ps)
            {
                var mb = xy2Mileage(point.X, point.Y, horLines, out var err);
                sb.Append(i++ + " ");
                sb.Append($"x={point.X:F5} ");
                sb.Append($"y={point.Y:F5} ");
                sb.Append($"Mileage={mb.Mileage:F5} ");
                sb.Append($"Bias={mb.Bias:F5} ");
                sb.AppendLine();
            }
            System.IO.File.WriteAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", "test_xy2Mileage_fmos.txt"), sb.ToString());
        }

        /// <summary>
        /// Writes each point's attitude and the alignment point at that mileage, using the result's
        /// content without checking IsSuccess.
        /// </summary>
        private static void Test_Segment_stance(IEnumerable<NEZ> ps, SegmentAttAPIConfig config, string fileName)
        {
            StringBuilder sb = new StringBuilder(10000);
            var i = 0;
            foreach (var point in ps)
            {
                var result = GetSegmentAtt(config, point);
                var att = result.Content;
                sb.Append($"{i++} Mileage={att.Mileage:F6} dy={att.YDiff:F6} dh={att.HDiff:F6} xi={point.X:F6} yi={point.Y:F6} h={point.Z:F6}");

                var pt = line_xyz(att.Mileage, 0, config.RoadLineDesign);
                sb.AppendLine($" x0={pt.X:F6} y0={pt.Y:F6} h0={pt.H:F6}");
            }

            System.IO.File.WriteAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", fileName), sb.ToString());
        }

        /// <summary>
        /// Prints N, E and H at every whole mileage in a fixed range at offset 0, using a design
        /// read from a local file. Mileages that fail are left out.
        /// </summary>
        public static void Test6()
        {
            var _config = RoadLineDesign.ReadFromString(System.IO.File.ReadAllLines(@"E:\D\galreren\ALLAVO\T-MOS\FmosTools\ComponentAssem\bin\Debug\ProgramData\RoadDesigns\曲线要素(小里程).txt"));
            if (!_config.IsSuccess)
            {
                Console.WriteLine(_config.ErrorMessage);
            }
            var config = _config.Content;
            for (int i = 224850; i < 231680; i++)
            {
                var x = GetXYZPoint(i, 0, config);
                if (x.IsSuccess)
                {
                    Console.WriteLine(string.Join(",", new[] { i.ToString("F0"), x.Content.N.ToString("F4"), x.Content.E.ToString("F4"), x.Content.H.ToString("F4") }));
                }
            }
        }

        /// <summary>
        /// Reads a configuration and measured points, times the segment attitude for all points
        /// with a Stopwatch, and prints inputs with mileage, design centre and deviations rounded
        /// to four decimals, or an error marker.
        /// </summary>
        public static void Test4()
        {
            var _config = SegmentAttAPIConfig.ReadFromString(System.IO.File.ReadAllText(@"C:\D\galreren\FMOS\QuariLor\RoadDesign\TestData\示例线路II.ini"));
            if (!_config.IsSuccess)
            {
                Console.WriteLine(_config.ErrorMessage);
            }
            var config = _config.Content;
            var data = System.IO.File.ReadAllText(@"C:\D\galreren\FMOS\QuariLor\RoadDesign\TestData\示例线路II.txt");
            var pts = NEZ.ReadFromENZ(data);
            var _time = new System.Diagnostics.Stopwatch();
            _time.Start();
            for (int i = 0; i < pts.Count; i++)
            {
                var input = pts[i];
                var x = GetSegmentAtt(config, input);
                if (x.IsSuccess)
                {
                    var att = x.Content;
                    Console.WriteLine(string.Join(",", new[] { "输入", Math.Round(input.N, 4).ToString(), Math.Round(input.E, 4).ToString(), Math.Round(input.Z, 4).ToString(), "输出", Math.Round(att.Mileage, 4).ToString(), Math.Round(att.TunnelCenterDesignN, 4).ToString(), Math.Round(att.TunnelCenterDesignE, 4).ToString(), Math.Round(att.TunnelCenterDesignZ, 4).ToString(), Math.Round(att.YDiff, 4).ToString(), Math.Round(att.HDiff, 4).ToString() }));
                }
                else
                {
                    Console.WriteLine(string.Join(",", new[] { "输入", Math.Round(input.N, 4).ToString(), Math.Round(input.E, 4).ToString(), Math.Round(input.Z, 4).ToString(), "计算错误" }));
                }
            }
            _time.Stop();
            Console.WriteLine(_time.ElapsedMilliseconds);
        }

        public static void Test5()
        {
        }

        /// <summary>
        /// Writes mileage, offset, height difference, radial deviation, foot and angle for every
        /// sample point.
        /// </summary>
        private static void Test_xyz2Over_excavation(IEnumerable<NEZ> ps, RoadLineDesign roadLineDesign, TunnelShifts tunnelShifts, List<BaseTunnelSectionComponent> tunnelSectionComponents)
        {
            StringBuilder sb = new StringBuilder(10000);
            var id = 0;
            var order = roadLineDesign.VerCorrections.ToArray();
            foreach (var pt in ps)
            {
                var ep = xyz2Over_excavation(pt, roadLineDesign, tunnelShifts, tunnelSectionComponents);
                var tdis = ep.Content;
                sb.AppendLine($"{id++} Mileage={tdis.Mileage:F5}  xi={pt.X:F5} yi={pt.Y:F5} hi={pt.Z:F5} Bias={tdis.Bias:F5} dh={tdis.dH:F5} oe_data={tdis.LenghtDiff:F5} y_foot={tdis.DesignY:F5} h_foot={tdis.DesignH:F5} ai_o_foot={tdis.Angle:F5}");
            }
            System.IO.File.WriteAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", "test_xyz2Over_excavation_fmos.txt"), sb.ToString());
        }

        /// <summary>
        /// Checks one mileage against a known position and tangent azimuth, within 0.001.
        /// </summary>
        private static void Test_line_compute(List<BaseHorLine> horLines)
        {
            var pt = line_compute(10817.645647443927, horLines);
            System.Diagnostics.Debug.Assert(Math.Abs(pt.X - 234795.88899954146) < 0.001);
            System.Diagnostics.Debug.Assert(Math.Abs(pt.Y - 33531.13887141113) < 0.001);
            System.Diagnostics.Debug.Assert(Math.Abs(pt.TangentAzimuth - 192.0926407845576) < 0.001);
        }

        /// <summary>
        /// Section deviation of a measured point. The point is projected to mileage and offset,
        /// then the profile elevation (without corrections) and the tunnel shifts are removed to
        /// place it in the section frame, and it is measured against the components.
        /// </summary>
        public static CommonExecuteResult<TunnelSectionDiff> xyz2Over_excavation(NEZ pt, RoadLineDesign roadLineDesign, TunnelShifts tunnelShifts, List<BaseTunnelSectionComponent> section_Elenment)
        {
            var pt1 = GetMileageBias(pt, roadLineDesign.HorLines);
            if (!pt1.IsSuccess) return new CommonExecuteResult<TunnelSectionDiff>(pt1.InnerException);

            double hi = pt.Z;
            var mb = pt1.Content;
            var Bias = mb.Bias;
            var mileage = mb.Mileage;
            //1.计算纵断面理论高度
            double Height = Vertical_curve(mileage, roadLineDesign.VerLines);
            //2.根据里程计算断面h、r将衬砌设计位置转换成隧道几何中心线
            double tunnel_h = tunel_h_get(tunnelShifts.TunnelHShifts, mileage);
            // Both shifts use the signed mileage, so a point after a broken chain picks the rows
            // for the repeated chainage.
            double tunnel_bias = tunel_bias_get(tunnelShifts.TunnelBiasShifts, mileage);
            //3.轮廓坐标平移(计算出轮廓坐标与观测偏差)
            double fixed_bias = Bias - tunnel_bias;
            // Height above the design profile; the height shift is removed separately below.
            double fixed_h = hi - Height;

            // The components see the offset relative to the tunnel centre line and the height
            // relative to the shifted centre; dH keeps the height above the profile before the
            // shift.
            var dil = Over_excavation(fixed_bias, fixed_h - tunnel_h, section_Elenment);
            dil.dH = fixed_h;
            dil.Mileage = mileage;
            dil.Bias = Bias;
            return new CommonExecuteResult<TunnelSectionDiff>(dil);
        }

        /// <summary>
        /// 计算断面输入必须是角度不是百分制的度别,ENZ 左手坐标系转右手左边系
        /// </summary>
        private static List<BaseTunnelSectionComponent> pre_Tunnel_Elenment(List<TunnelSectionDesignElement> Tunnel_Elenment_L, List<TunnelSectionDesignElement> Tunnel_Elenment_R)
        {
            // Right-side components are chained from the section origin directly. Left-side rows
            // have their first column negated on the caller's rows, are chained the same way and
            // are then mirrored across the vertical axis.
            var lines0 = pre_Tunnel_Elenment_R(Tunnel_Elenment_R);

            //左侧按镜像后的右侧计算
            var leftCount = Tunnel_Elenment_L.Count;
            // Negating column 0 reverses the horizontal step of a straight row, or the chord's
            // horizontal part for a chord-form arc.
            for (int j = 0; j < leftCount; j++)
            {
                Tunnel_Elenment_L[j][0] = -Tunnel_Elenment_L[j][0];
            };
            var lines1 = pre_Tunnel_Elenment_R(Tunnel_Elenment_L);
            for (int j = 0; j < leftCount; j++)
            {
                lines1[j][1] = -lines1[j][1];
                lines1[j][3] = -lines1[j][3];
                // Mirroring y negates the y of the start and end columns and, for arcs, the finite
                // boundary slopes dh/dy; infinite slopes are left as they are.
                if (lines1[j][0] == 1)
                {
                    if (!isinf(lines1[j][5])) lines1[j][5] = -lines1[j][5];
                    if (!isinf(lines1[j][6])) lines1[j][6] = -lines1[j][6];
                }
            }
            // Right components come first in the combined list, so Over_excavation tries them
            // before the left ones.
            var total = new List<BaseTunnelSectionComponent>(Tunnel_Elenment_L.Count + Tunnel_Elenment_L.Count);
            total.AddRange(lines0);
            total.AddRange(lines1);

            return total;
        }

        /// <summary>
        /// Debug dump of section components: columns 0–7 at six decimals per row.
        /// </summary>
        public static void Log(this List<BaseTunnelSectionComponent> eles, string fileName)
        {
            StringBuilder sb = new StringBuilder(10000);
            for (int i = 0; i < eles.Count; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    sb.Append(eles[i][j].ToString("F6") + " ");
                }
                sb.AppendLine();
            }
            System.IO.File.WriteAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", fileName), sb.ToString());
        }

        /// <summary>
        /// Chains the section outline from (0, 0) with heading 90°, directions measured from the h
        /// axis toward y. Each component starts at the previous one's end ([3], [4]).
        /// </summary>
        private static List<BaseTunnelSectionComponent> pre_Tunnel_Elenment_R(List<TunnelSectionDesignElement> Tunnel_Elenment)
        {
            List<BaseTunnelSectionComponent> lines = new List<BaseTunnelSectionComponent>(Tunnel_Elenment.Count);
            int eleNum = Tunnel_Elenment.Count;
            double y_s = 0;//起点与状态适量处理成零点
            double h_s = 0;
            double a_s = 90;
            // A row with a positive radius ([2]) becomes an arc, and any other row a straight by
            // (dy, dh) = ([0], [1]); a straight leaves the heading unchanged.
            for (int i = 0; i < eleNum; i++)
            {
                if (Tunnel_Elenment[i][2] > 0)
                {
                    var element = round_oyh(y_s, h_s, a_s, Tunnel_Elenment[i]); ;
                    y_s = element[3];
                    h_s = element[4];
                    // An arc turns the heading by its angle, given in column 3 in d.mmss form.
                    a_s = a_s + dms2d(Tunnel_Elenment[i][3]);
                    lines.Add(element);
                }
                else
                {
                    var element = line_equations(y_s, h_s, Tunnel_Elenment[i]);
                    y_s = element[3];
                    h_s = element[4];
                    lines.Add(element);
                }
            }
            return lines;
        }

        /// <summary>
        /// Builds an arc from a start point and heading, storing [1], [2] as the centre, [3], [4]
        /// as the end, [5], [6] as boundary slopes and [7] as the radius.
        /// </summary>
        private static TunnelSectionCircleComponent round_oyh(double y_s, double h_s, double a_s, TunnelSectionDesignElement Tunnel_Elenment_row)
        {
            TunnelSectionCircleComponent ellipse_curve = new TunnelSectionCircleComponent();
            if (Tunnel_Elenment_row[3] > 0)
            {
                double ellipse_curve_R = Tunnel_Elenment_row[2];
                double angle = dms2d(Tunnel_Elenment_row[3]);
                // The centre lies R from the start toward heading + 90°, and the arc sweeps the
                // given angle about it.
                double ToNorth_start = a_s + 90;
                if (ToNorth_start >= 360)
                {
                    ToNorth_start = ToNorth_start - 360;
                }

                // Example: start (0, 0), heading 90°, R = 2.75, angle 180°: the centre is (0,
                // −2.75), the radius to the start points at 0°, the end direction is 180°, and the
                // end is (0, −5.5).
                double y_start = y_s + ellipse_curve_R * Math.Sin(ToNorth_start * Math.PI / 180);
                double h_start = h_s + ellipse_curve_R * Math.Cos(ToNorth_start * Math.PI / 180);
                // ToNorth_stop is the direction from the centre back to the start; adding the
                // swept angle gives the direction to the end.
                double ToNorth_stop = ToNorth_start + 180;
                if (ToNorth_stop >= 360)
                {
                    ToNorth_stop = ToNorth_stop - 360;
                }
                double ToNorth_total_stop = ToNorth_stop + angle;
                if (ToNorth_total_stop >= 360)
                {
                    ToNorth_total_stop = ToNorth_total_stop - 360;
                }
                double y_stop = y_start + ellipse_curve_R * Math.Sin(ToNorth_total_stop * Math.PI / 180);
                double h_stop = h_start + ellipse_curve_R * Math.Cos(ToNorth_total_stop * Math.PI / 180);
                double start_slope;
                // Boundary slopes are dh/dy of the radii to start and end, which is the cotangent
                // of their directions, with 0° and 180° mapped to +∞ and −∞.
                if (ToNorth_stop == 0)
                    start_slope = double.PositiveInfinity;
                else if (ToNorth_stop == 180)
                    start_slope = double.NegativeInfinity;
                else
                    start_slope = 1 / Math.Tan(ToNorth_stop * Math.PI / 180);
                double stop_slope;
                if (ToNorth_total_stop == 0)
                    stop_slope = double.PositiveInfinity;
                else if (ToNorth_total_stop == 180)
                    stop_slope = double.NegativeInfinity;
                else
                    stop_slope = 1 / Math.Tan(ToNorth_total_stop * Math.PI / 180);
                ellipse_curve[0] = 1;
                ellipse_curve[1] = y_start;
                ellipse_curve[2] = h_start;
                ellipse_curve[3] = y_stop;
                ellipse_curve[4] = h_stop;
                ellipse_curve[5] = start_slope;
                ellipse_curve[6] = stop_slope;
                ellipse_curve[7] = ellipse_curve_R;
            }
            else
            {
                // Chord form: [0] and [1] give the end relative to the start, and the centre lies
                // off the chord direction by φ = acos(d/(2R)).
                double axis_E = Tunnel_Elenment_row[0];
                double axis_N = Tunnel_Elenment_row[1];
                double ellipse_curve_R = Tunnel_Elenment_row[2];
                double total_ToNorth = Math.Atan2(axis_E, axis_N);
                if (total_ToNorth < 0)
                {
                    total_ToNorth = total_ToNorth + 2 * Math.PI;
                }

                double total_dist = Math.Sqrt(axis_N * axis_N + axis_E * axis_E);
                // Example: chord (2, 0), R = 2: φ = 60°, the centre is at 150° from the start, (1,
                // −1.732), and the end is (2, 0). A chord longer than 2R makes Acos return NaN.
                double current_ToNorth1 = Math.Acos(total_dist / 2 / ellipse_curve_R);
                double current_ToNorth_1 = total_ToNorth + current_ToNorth1;
                if (current_ToNorth_1 >= 2 * Math.PI)
                {
                    current_ToNorth_1 = current_ToNorth_1 - 2 * Math.PI;
                }

                // current_ToNorth_0 is the direction from the end to the centre, the chord
                // reversed and turned back by φ.
                double current_ToNorth_0 = total_ToNorth + (Math.PI - current_ToNorth1);
                if (current_ToNorth_0 >= 2 * Math.PI)
                {
                    current_ToNorth_0 = current_ToNorth_0 - 2 * Math.PI;
                }
                double y_start = y_s + ellipse_curve_R * Math.Sin(current_ToNorth_1);
                double h_start = h_s + ellipse_curve_R * Math.Cos(current_ToNorth_1);
                double y_stop = y_s + axis_E;
                double h_stop = h_s + axis_N;
                // Slopes of the radius lines through start and end; the cotangent is unchanged
                // when a direction is reversed.
                double start_slope = 1 / Math.Tan(current_ToNorth_1);
                double stop_slope = 1 / Math.Tan(current_ToNorth_0);
                ellipse_curve[0] = 1;
                ellipse_curve[1] = y_start;
                ellipse_curve[2] = h_start;
                ellipse_curve[3] = y_stop;
                ellipse_curve[4] = h_stop;
                ellipse_curve[5] = start_slope;
                ellipse_curve[6] = stop_slope;
                ellipse_curve[7] = ellipse_curve_R;
            }
            return ellipse_curve;
        }

        /// <summary>
        /// Straight from the current point by (l, h_), stored as A·y + B·h + C = 0 through both
        /// ends together with the end points.
        /// </summary>
        private static TunnelSectionStraightComponent line_equations(double y_s, double h_s, TunnelSectionDesignElement Tunnel_Elenment_row)
        {
            TunnelSectionStraightComponent line_curve = new TunnelSectionStraightComponent();
            double l = Tunnel_Elenment_row[0];
            double h_ = Tunnel_Elenment_row[1];
            double y_stop = y_s + l;
            double h_stop = h_s + h_;
            // A = Δh and B = −Δy. Example: start (0, 0) with step (3, 4) gives A = 4, B = −3, C =
            // 0.
            double A = h_stop - h_s;
            double B = y_s - y_stop;
            double C = y_stop * h_s - y_s * h_stop;
            line_curve[0] = 0;
            line_curve[1] = y_s;
            line_curve[2] = h_s;
            line_curve[3] = y_stop;
            line_curve[4] = h_stop;
            line_curve[5] = A;
            line_curve[6] = B;
            line_curve[7] = C;
            return line_curve;
        }

        /// <summary>
        /// Converts d.mmss to decimal degrees: whole degrees, then two digits of minutes, then
        /// seconds in whole units with tenths floored.
        /// </summary>
        private static double dms2d(double dms)
        {
            // Rounding before each floor absorbs binary error.
            var first = Math.Floor(Math.Round(dms * 10) / 10);
            var second = Math.Floor(Math.Round((dms - first) * 1000 / 10));
            // Example: 30.1530 gives 30 + 15/60 + 30/3600 = 30.258333, and 180 stays 180.
            var third = Math.Floor(Math.Round(((dms - first) - second / 100) * 100000) / 10);
            first = first + (second / 60) + (third / 3600);
            return first;
        }

        /// <summary>
        /// Short aliases for Math functions.
        /// </summary>
        static Func<double, double, double> atan2 => Math.Atan2;
        static Func<double, double, double> pow => Math.Pow;
        static Func<double, double> sqrt => Math.Sqrt;
        static Func<double, double> cos => Math.Cos;
        static Func<double, double> tan => Math.Tan;
        static Func<double, double> sin => Math.Sin;
        static Func<double, double> fabs => Math.Abs;
        static Func<double, double> round => Math.Round;
        static Func<double, double> floor => Math.Floor;
        /// <summary>
        /// isinf is the alias used in the left-side mirroring.
        /// </summary>
        public static Func<double, bool> isinf => double.IsInfinity;
        static Func<double, double> acos => Math.Acos;
        static Func<double, double, double> MIN => Math.Min;
        static Func<double, double, double> MAX => Math.Max;
        #endregion

        #region TestData

        /// <summary>
        /// Positive infinity as a named constant, matching the substitution used for a zero radius.
        /// </summary>
        public const double INFINITY = double.PositiveInfinity;
        const double M_PI = Math.PI;
        /// <summary>
        /// Sample intersection points: [0] index, [1] mileage (first row only), [2] x, [3] y, [4]
        /// entering spiral, [5] radius, [6] leaving spiral. The end points carry no curve.
        /// </summary>
        static double[][] JD_table_Array = new double[][]{
                new double[]{1,9772.897,235714.363,33178.966,0,0,0,0,0},
                new double[]{2,0,235485.3892,33339.9722,75,800,75,0,0},
                new double[]{3,0,235208.1313,33596.5083,75,455,75,0,0},
                new double[]{4,0,234841.4649,33541.2538,55,1500,55,0,0},
                new double[]{5,0,234559.1757,33479.0022,0,0,0,0,0} };
        /// <summary>
        /// One broken chain: the stop mileage, then the mileage the chainage resumes at, which is
        /// lower, so a short stretch of chainage repeats.
        /// </summary>
        static double[][] Broken_links_table_Array = new double[][] {
                new double[]{ 10950, 10949.949 } };
        /// <summary>
        /// PVI rows: mileage, elevation and vertical-curve radius, with 0 at the two ends.
        /// </summary>
        static double[][] Design_Vertical_Element_table_Array = new double[][]{
                new double[]{9987.897,-14.803,0},
                new double[]{10520,-17.66,5000},
                new double[]{10760,-15.02,5000},
                new double[]{11030,-8.17,3000},
                new double[]{11059.982,-8.114,0} };
        /// <summary>
        /// Plan offset rows in tunel_bias_get's layout: offset, ramp-in, ramp-out, start mileage
        /// and end mileage.
        /// </summary>
        static double[][] Tunnel_Bias_table_Array = new double[][]{
                new double[]{0,0,0,9772.897,10173.897},
                new double[]{0.0985,75,75,10173.897,10248.897},
                new double[]{0.152,75,75,10173.897,10248.897},
                new double[]{0.0525,55,55,10581.652,10656.652},
                new double[]{0,0,0,10656.652,10950},
                new double[]{0,0,0,10949.949,11059.982} };
        /// <summary>
        /// Height shift rows in the same layout, read by tunel_h_get, where the last matching row
        /// wins.
        /// </summary>
        static double[][] Tunnel_h_table_Array = new double[][]{
                new double[]{4.72,0,0,9772.897,10173.897},
                new double[]{4.66,75,75,10173.897,10248.897},
                new double[]{4.66,75,75,10248.897,10581.652},
                new double[]{4.66,55,55,10581.652,10656.652},
                new double[]{4.72,0,0,10656.652,10950},
                new double[]{4.72,0,0,10949.949,11059.982} };
        /// <summary>
        /// Superelevation correction rows, whose columns SuperelevationCorrection interprets.
        /// </summary>
        static double[][] Cross_section_Array = new double[][]{
                new double[]{ 0, 0, 0, 9772.897, 10173.897, 0, 0 },
                new double[]{ 0.12, 75, 75, 10173.897, 10656.652, 1435, -1 },
                new double[]{ 0, 0, 0, 10656.652, 10950, 0, 0 },
                new double[]{ 0, 0, 0, 10949.949, 11059.982, 0, 0 } };

        /// <summary>
        /// Sample text in the format RoadLineDesign.ReadFromString reads: a [Config] section with
        /// the start mileage, a [JDTable] section of named point rows and a [VerElements] section
        /// of PVI rows. The lines are indented, and one contains a tab.
        /// </summary>
        public static string TestConfigFileContent = "\r\n                         [Config]\r\n                         StartMileage = 26461.802\r\n\r\n                         [JDTable]             \r\n                         QD,26461.802,2512104.552,492813.233,0,0,0,0,0\r\n                         JD1,26951.7415,2512585.247,492718.5052,230,4000,230,0,0\r\n                         JD2,29839.5137,2515475.215,492696.336,\t300,3000,300,0,0\r\n                         ZD,33197.3152,2517909.152,490193.4902,0,0,0,0,0  \r\n                         \r\n                         [VerElements]        \r\n                         27500,-65.783,0\r\n                         29900,-58.057,15000\r\n                         33197.2756,24.375,0";

        /// <summary>
        /// Arc component: columns 1–4 live in the base storage and 5–7 in the slope and radius
        /// properties.
        /// </summary>
        public class TunnelSectionCircleComponent : BaseTunnelSectionComponent
        {
            public double CenterStartSlope { get; set; }
            public double CenterEndSlope { get; set; }
            public double Radius { get; set; }

            public override double this[int index]
            {
                get
                {
                    // Column 0 always reads 1, the arc type that pre_Tunnel_Elenment tests for;
                    // indices above 7 read 0.
                    if (index == 0)
                    {
                        return 1;
                    }
                    else if (index < 5)
                    {
                        return base[index];
                    }
                    else
                    {
                        switch (index)
                        {
                            case 5:
                                return CenterStartSlope;
                            case 6:
                                return CenterEndSlope;
                            case 7:
                                return Radius;
                        }
                    }
                    return default;
                }
                // A write to column 0 goes to the base storage, but reads still return 1; writes
                // above index 7 are ignored.
                set
                {
                    if (index < 5)
                    {
                        base[index] = value;
                    }
                    else switch (index)
                        {
                            case 5:
                                CenterStartSlope = value;
                                break;
                            case 6:
                                CenterEndSlope = value;
                                break;
                            case 7:
                                Radius = value;
                                break;
                        }
                }
            }

            /// <summary>
            /// Both overrides route back to the static arc routines, and getTurnSectionDiff calls
            /// IsCoordInSection before measuring.
            /// </summary>
            public override TunnelSectionDiff GetTurnSectionDiff(double y, double h) => RoadDesignAPI.getTurnSectionDiff(this, y, h);

            public override bool IsCoordInSection(double y, double h) => RoadDesignAPI.isCoordInSection(this, y, h);
        }
        #endregion
    }
}
